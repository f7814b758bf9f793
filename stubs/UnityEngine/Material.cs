// Stand-in for Unity's UnityEngine.Material (the Unity Editor is not available here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        private Shader m_Shader;
        private int m_RenderQueue = -1;
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = "";
        }

        /// <summary>Material for the shader of that name (a bare shader of that name when it is unknown).</summary>
        public Material(string shaderName)
        {
            m_Shader = Shader.Find(shaderName) ?? StandIn.Assets.RegisterShader(shaderName, 1, 2000, new string[0], new string[0]);
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
            foreach (var kv in source.m_Textures)
                m_Textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_Colors)
                m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Floats)
                m_Floats[kv.Key] = kv.Value;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public int passCount
        {
            get { return m_Shader ? m_Shader.m_PassCount : 0; }
        }

        /// <summary>The shader's queue unless the material overrides it (-1 = from shader).</summary>
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : m_Shader ? m_Shader.m_RenderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string name)
        {
            // This also gives true for names that were only set on this material. Unity's
            // HasProperty looks only at the shader's properties.
            return (m_Shader && m_Shader.HasProperty(name)) || m_Textures.ContainsKey(name) || m_Colors.ContainsKey(name) ||
                   m_Floats.ContainsKey(name);
        }

        public string[] GetTexturePropertyNames()
        {
            IEnumerable<string> names = m_Shader ? m_Shader.m_TextureProperties : new string[0];
            return names.Concat(m_Textures.Keys).Distinct().ToArray();
        }

        public Texture GetTexture(string name)
        {
            return m_Textures.TryGetValue(name, out Texture t) ? t : null;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Color GetColor(string name)
        {
            return m_Colors.TryGetValue(name, out Color c) ? c : (name == "_Color" ? Color.white : Color.clear);
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float f) ? f : 0f;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }
    }
}
