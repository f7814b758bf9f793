/*
 * Shows one response message in a pop-up. When the stored flag is set, pressing OK closes the
 * pop-up and stops editor play mode.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.MonoBehaviours.Controllers {
    public class UploadResponseView : MonoBehaviour
    {
        public Text Response;

        public GameObject ViewRef;

        /// <summary>
        /// Records the flag from the last Enable call, so OkBtn knows whether to stop play mode.
        /// </summary>
        private bool _exitFromPlayMode = false;
        
        public void Enable(bool enable, bool isExitFromPlayMode = true)
        {
            if (ViewRef == null) return;

            _exitFromPlayMode = isExitFromPlayMode;

            ViewRef.SetActive(enable);
        }

        public void SetResponse(string response)
        {
            if (Response == null) return;
            
            Response.text = response;
        }

        /// <summary>
        /// Clears the text before play mode may stop, so the next pop-up starts empty.
        /// </summary>
        public void OkBtn()
        {
            Enable(false, _exitFromPlayMode);
            SetResponse(string.Empty);

            if (_exitFromPlayMode) EditorApplication.isPlaying = false;
        }
    }
}
