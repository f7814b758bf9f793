using UnityEngine;

namespace RaldaVio.SDK.MonoBehaviours.Controllers
{
    /// <summary>
    /// Places the view's camera for the preview: a model is looked at from the start position next to the view's pivot,
    /// a world from its preview position (a scene position).
    /// </summary>
    public class MoveCameraControl : MonoBehaviour
    {
        public void Init(Transform pivot, Vector3 startPos, bool isModel)
        {
            // Example: a pivot at (10, 0, 0) and startPos (0, 1, -101) give (10, 1, -101). Without
            // a pivot, startPos is used as it is.
            transform.position = isModel && pivot != null ? pivot.position + startPos : startPos;
            transform.rotation = Quaternion.identity;
        }
    }
}
