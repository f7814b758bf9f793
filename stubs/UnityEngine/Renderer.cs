// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer, LineRenderer and MeshFilter.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0)
                    m_SharedMaterials = new Material[1];
                m_SharedMaterials[0] = value;
            }
        }

        /// <summary>
        /// Returns the shared materials, so editing one reaches every renderer that uses it;
        /// Unity's materials getter gives this renderer its own instantiated copies.
        /// </summary>
        public Material[] materials
        {
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        internal virtual Mesh RenderedMesh
        {
            get { return null; }
        }

        /// <summary>World-space box around the rendered mesh (at the transform's position when there is none).</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = RenderedMesh;
                Transform t = transform;
                if (!mesh || mesh.vertexCount == 0)
                    return new Bounds(t.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Matrix4x4 m = t.localToWorldMatrix;
                Vector3 min = local.min, max = local.max;
                var result = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    result.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                return result;
            }
        }

    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh RenderedMesh
        {
            get
            {
                MeshFilter f = gameObject ? gameObject.GetComponent<MeshFilter>() : null;
                return f ? f.sharedMesh : null;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        public Transform[] bones { get; set; } = new Transform[0];

        public Transform rootBone { get; set; }

        internal override Mesh RenderedMesh
        {
            get { return sharedMesh; }
        }

        public float GetBlendShapeWeight(int index)
        {
            return m_Weights.TryGetValue(index, out float w) ? w : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            if (!sharedMesh || index < 0 || index >= sharedMesh.blendShapeCount)
                return;
            m_Weights[index] = value;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
    }

    public class LineRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Hands back the shared mesh itself, whereas Unity's mesh getter first makes a copy for
        /// this filter.
        /// </summary>
        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
