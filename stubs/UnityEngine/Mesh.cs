// Stand-in for Unity's UnityEngine.Mesh (the Unity Editor is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];
        private readonly List<string> m_BlendShapeNames = new List<string>();

        public Mesh()
        {
            name = "";
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        public Bounds bounds
        {
            get
            {
                if (m_Vertices.Length == 0)
                    return new Bounds(Vector3.zero, Vector3.zero);
                var b = new Bounds(m_Vertices[0], Vector3.zero);
                foreach (Vector3 v in m_Vertices)
                    b.Encapsulate(v);
                return b;
            }
        }

        #region Blend shapes

        public int blendShapeCount
        {
            get { return m_BlendShapeNames.Count; }
        }

        public string GetBlendShapeName(int shapeIndex)
        {
            if (shapeIndex < 0 || shapeIndex >= m_BlendShapeNames.Count)
                throw new ArgumentException("Index out of bounds.");
            return m_BlendShapeNames[shapeIndex];
        }

        /// <summary>
        /// Only the shape name is recorded here, and the weight and delta arrays are ignored. Unity
        /// also stores each frame's weight and deltas.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!m_BlendShapeNames.Contains(shapeName))
                m_BlendShapeNames.Add(shapeName);
        }

        #endregion

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
        }

        /// <summary>
        /// This does nothing here because the bounds getter recomputes the box from the vertices on
        /// every read. Unity stores the bounds, and this call recomputes them.
        /// </summary>
        public void RecalculateBounds()
        {
        }
    }
}
