// Stand-in for Unity's physics components: Rigidbody, Collider, BoxCollider, MeshCollider, Joint, SpringJoint.
namespace UnityEngine
{
    /// <summary>
    /// Rigidbody holds no state here and nothing simulates it, unlike Unity.
    /// </summary>
    public class Rigidbody : Component
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Joint : Component
    {
    }

    public class SpringJoint : Joint
    {
    }
}
