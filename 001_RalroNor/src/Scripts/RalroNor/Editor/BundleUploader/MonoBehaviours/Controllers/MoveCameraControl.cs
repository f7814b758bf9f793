using UnityEngine;

namespace RaldaVio.SDK.MonoBehaviours.Controllers
{
    /// <summary>
    /// Lets the user move the view's camera with the arrow keys to frame the preview.
    /// A model is looked at from in front (the start position is taken from the view's pivot) and the camera turns around it;
    /// a world is looked at from its preview position (a scene position) and the camera turns in place.
    /// </summary>
    public class MoveCameraControl : MonoBehaviour
    {
        public float TurnSpeed = 60f;
        public float MoveSpeed = 2f;

        private bool _isModel;
        private Vector3 _target;

        public void Init(Transform pivot, Vector3 startPos, bool isModel)
        {
            _isModel = isModel;

            transform.position = isModel && pivot != null ? pivot.position + startPos : startPos;
            transform.rotation = Quaternion.identity;

            // The model stands on the scene's origin: the camera turns around the vertical line through it.
            _target = new Vector3(0, transform.position.y, 0);
        }

        private void Update()
        {
            float turn = (Input.GetKey(KeyCode.RightArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            float move = (Input.GetKey(KeyCode.UpArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.DownArrow) ? 1f : 0f);

            if (_isModel)
            {
                Quaternion rotation = Quaternion.Euler(0, turn * TurnSpeed * Time.deltaTime, 0);
                transform.position = _target + rotation * (transform.position - _target);
                transform.LookAt(_target);
            }
            else
            {
                transform.Rotate(new Vector3(0, turn * TurnSpeed * Time.deltaTime, 0));
            }

            transform.position += transform.forward * move * MoveSpeed * Time.deltaTime;
        }
    }
}
