// Stand-in for Unity's UnityEngine.Shader (the Unity Editor is not available here).
// Shaders are not compiled here: a shader is its name, its property names, pass count and render queue.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        internal string[] m_TextureProperties = new string[0];
        internal string[] m_OtherProperties = new string[0];
        internal int m_PassCount = 1;
        internal int m_RenderQueue = 2000;

        internal Shader()
        {
        }

        public int renderQueue
        {
            get { return m_RenderQueue; }
        }

        /// <summary>
        /// Unity's Shader.Find can find any shader in the project or in the build, but this stub
        /// knows only the ten names registered in EnsureBuiltins and the ones passed to
        /// StandIn.Assets.RegisterShader. Any other name gives null, which is also what Unity
        /// returns for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            EnsureBuiltins();
            lock (s_Lock)
                return s_Shaders.TryGetValue(name, out Shader s) && s ? s : null;
        }

        internal bool HasProperty(string property)
        {
            return m_TextureProperties.Contains(property) || m_OtherProperties.Contains(property);
        }

        /// <summary>Used by StandIn.Assets.RegisterShader.</summary>
        internal static Shader Register(string name, int passCount, int renderQueue, string[] textureProperties, string[] otherProperties)
        {
            var s = new Shader
            {
                name = name,
                m_PassCount = passCount,
                m_RenderQueue = renderQueue,
                m_TextureProperties = textureProperties ?? new string[0],
                m_OtherProperties = otherProperties ?? new string[0]
            };
            StandIn.Engine.MarkAsset(s);
            lock (s_Lock)
                s_Shaders[name] = s;
            return s;
        }

        private static bool s_BuiltinsDone;

        private static void EnsureBuiltins()
        {
            lock (s_Lock)
            {
                if (s_BuiltinsDone)
                    return;
                s_BuiltinsDone = true;
            }
            Register("Standard", 5, 2000,
                new[] { "_MainTex", "_MetallicGlossMap", "_BumpMap", "_ParallaxMap", "_OcclusionMap", "_EmissionMap", "_DetailMask", "_DetailAlbedoMap", "_DetailNormalMap" },
                new[] { "_Color", "_Cutoff", "_Glossiness", "_GlossMapScale", "_SmoothnessTextureChannel", "_Metallic", "_SpecularHighlights",
                        "_GlossyReflections", "_BumpScale", "_Parallax", "_OcclusionStrength", "_EmissionColor", "_DetailNormalMapScale",
                        "_UVSec", "_Mode", "_SrcBlend", "_DstBlend", "_ZWrite" });
            Register("Standard (Specular setup)", 5, 2000,
                new[] { "_MainTex", "_SpecGlossMap", "_BumpMap", "_ParallaxMap", "_OcclusionMap", "_EmissionMap", "_DetailMask", "_DetailAlbedoMap", "_DetailNormalMap" },
                new[] { "_Color", "_Cutoff", "_Glossiness", "_GlossMapScale", "_SmoothnessTextureChannel", "_SpecColor", "_SpecularHighlights",
                        "_GlossyReflections", "_BumpScale", "_Parallax", "_OcclusionStrength", "_EmissionColor", "_DetailNormalMapScale",
                        "_UVSec", "_Mode", "_SrcBlend", "_DstBlend", "_ZWrite" });
            Register("Unlit/Color", 1, 2000, new string[0], new[] { "_Color" });
            Register("Unlit/Texture", 1, 2000, new[] { "_MainTex" }, new string[0]);
            Register("Unlit/Transparent", 1, 3000, new[] { "_MainTex" }, new string[0]);
            Register("Legacy Shaders/Diffuse", 4, 2000, new[] { "_MainTex" }, new[] { "_Color" });
            Register("Sprites/Default", 1, 3000, new[] { "_MainTex", "_AlphaTex" }, new[] { "_Color", "PixelSnap", "_RendererColor", "_Flip", "_EnableExternalAlpha" });
            Register("UI/Default", 1, 3000, new[] { "_MainTex" }, new[] { "_Color", "_StencilComp", "_Stencil", "_StencilOp", "_StencilWriteMask", "_StencilReadMask", "_ColorMask", "_UseUIAlphaClip" });
            Register("Particles/Standard Unlit", 1, 3000, new[] { "_MainTex" }, new[] { "_Color" });
            Register("Hidden/Internal-Colored", 1, 2000, new string[0], new[] { "_Color", "_SrcBlend", "_DstBlend", "_Cull", "_ZWrite", "_ZTest", "_ZBias" });
        }
    }
}
