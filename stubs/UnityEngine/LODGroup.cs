// Stand-in for Unity's UnityEngine.LODGroup and LOD.
namespace UnityEngine
{
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        private LOD[] m_LODs = new LOD[0];

        public bool enabled { get; set; } = true;

        public Vector3 localReferencePoint { get; set; }

        public float size { get; set; } = 1f;

        public void SetLODs(LOD[] lods)
        {
            if (lods == null)
                throw new System.ArgumentNullException(nameof(lods));
            m_LODs = (LOD[])lods.Clone();
        }

        /// <summary>Fits the reference point and size to the LOD renderers' bounds, in local space.</summary>
        public void RecalculateBounds()
        {
            bool any = false;
            var b = new Bounds();
            foreach (LOD lod in m_LODs)
                foreach (Renderer r in lod.renderers ?? new Renderer[0])
                {
                    if (!r)
                        continue;
                    if (!any)
                        b = r.bounds;
                    else
                        b.Encapsulate(r.bounds);
                    any = true;
                }
            if (!any)
                return;
            localReferencePoint = transform.InverseTransformPoint(b.center);
            Vector3 s = b.size;
            size = Mathf.Max(s.x, Mathf.Max(s.y, s.z));
        }
    }
}
