// Stand-in for Unity's UnityEngine.Cloth (not simulated: the vertices are those of the skinned mesh).
namespace UnityEngine
{
    public sealed class Cloth : Component
    {
        public bool enabled { get; set; } = true;

        public Vector3[] vertices
        {
            get
            {
                SkinnedMeshRenderer smr = gameObject ? gameObject.GetComponent<SkinnedMeshRenderer>() : null;
                return smr && smr.sharedMesh ? smr.sharedMesh.vertices : new Vector3[0];
            }
        }
    }
}
