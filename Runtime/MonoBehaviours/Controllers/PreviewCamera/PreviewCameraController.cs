using System;
using RaldaVio.SDK.BundleObject;
using UnityEngine;

namespace RaldaVio.SDK.MonoBehaviours.Controllers.PreviewCamera
{
    /// <summary>
    /// Makes the preview images of the uploaded bundle with the view's camera: a PNG of what the camera shows and,
    /// for a world, a 360 preview (the six sides around the world's preview position, side by side).
    /// A custom preview is the camera's view at the moment the user makes it; it is sent instead of the one made on upload.
    /// </summary>
    public class PreviewCameraController : MonoBehaviour
    {
        public Camera PreviewCamera;
        [Space(10)]
        public int PreviewWidth = 512;
        public int PreviewHeight = 512;
        public int Preview360SideSize = 512;

        public event Action OnPreviewMaking;
        public event Action<bool> OnSwitchCustomPreviewMode;

        private byte[] _customPreviewData;

        // The six sides of the 360 preview: forward, right, back, left, up, down.
        private static readonly Vector3[] s_360Sides =
        {
            new Vector3(0, 0, 0), new Vector3(0, 90, 0), new Vector3(0, 180, 0),
            new Vector3(0, 270, 0), new Vector3(-90, 0, 0), new Vector3(90, 0, 0)
        };

        #region GETTERS

        public byte[] PreviewData { get; private set; }
        public byte[] Preview360Data { get; private set; }

        #endregion

        #region Preview

        /// <summary>
        /// Makes the previews of the bundle, then raises OnPreviewMaking. A world also gets the 360 preview taken at
        /// worldPreviewPos. The token (blockchain, size) does not change the images.
        /// </summary>
        public void MakePreview(BundleObjectType bundleType, Vector3 worldPreviewPos, BlockchainType blockchainType, BaseWorldType worldType)
        {
            // Once made, a custom preview replaces the rendered one on every upload until
            // CancelCustomPreview clears it.
            PreviewData = _customPreviewData ?? RenderView(PreviewWidth, PreviewHeight);
            // Only worlds get a 360 preview. For other bundles it is null, and the upload form
            // leaves it out.
            Preview360Data = bundleType == BundleObjectType.DORRANIX_WORLD ? Render360(worldPreviewPos) : null;

            // Raised after both arrays are set, so listeners can read PreviewData and
            // Preview360Data.
            OnPreviewMaking?.Invoke();
        }

        public void LoadCustomPreview()
        {
            _customPreviewData = RenderView(PreviewWidth, PreviewHeight);

            OnSwitchCustomPreviewMode?.Invoke(true);
        }

        public void CancelCustomPreview()
        {
            _customPreviewData = null;

            OnSwitchCustomPreviewMode?.Invoke(false);
        }

        #endregion

        #region Rendering

        private byte[] RenderView(int width, int height)
        {
            // RGB24 with no mipmaps, so the PNG has no alpha channel.
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            ReadCameraPixels(texture, width, height, 0);

            byte[] png = texture.EncodeToPNG();
            Destroy(texture);
            return png;
        }

        private byte[] Render360(Vector3 position)
        {
            Vector3 startPosition = PreviewCamera.transform.position;
            Quaternion startRotation = PreviewCamera.transform.rotation;
            float startFieldOfView = PreviewCamera.fieldOfView;

            PreviewCamera.transform.position = position;
            // A 90 degree field of view with a square aspect makes each side cover exactly a
            // quarter turn, so the six sides meet without gaps.
            PreviewCamera.fieldOfView = 90f;
            PreviewCamera.aspect = 1f;

            // All sides sit in one row. With 512-pixel sides the image is 3072 x 512, and side i
            // starts at x = i * 512.
            Texture2D texture = new Texture2D(Preview360SideSize * s_360Sides.Length, Preview360SideSize, TextureFormat.RGB24, false);
            for (int i = 0; i < s_360Sides.Length; i++)
            {
                PreviewCamera.transform.rotation = Quaternion.Euler(s_360Sides[i]);
                ReadCameraPixels(texture, Preview360SideSize, Preview360SideSize, i * Preview360SideSize);
            }

            // Restores the camera so the live view and later renders are unchanged. ResetAspect
            // makes the aspect follow the screen again.
            PreviewCamera.transform.position = startPosition;
            PreviewCamera.transform.rotation = startRotation;
            PreviewCamera.fieldOfView = startFieldOfView;
            PreviewCamera.ResetAspect();

            byte[] png = texture.EncodeToPNG();
            Destroy(texture);
            return png;
        }

        // Renders the camera into a render texture and copies it into the texture at destX.
        private void ReadCameraPixels(Texture2D texture, int width, int height, int destX)
        {
            // A 24-bit depth buffer keeps the scene depth-tested while it renders into the
            // texture.
            RenderTexture renderTexture = new RenderTexture(width, height, 24);
            RenderTexture previousTarget = PreviewCamera.targetTexture;
            RenderTexture previousActive = RenderTexture.active;

            PreviewCamera.targetTexture = renderTexture;
            PreviewCamera.Render();
            // ReadPixels reads from RenderTexture.active, so active must be set after Render and
            // before the read.
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, width, height), destX, 0);
            texture.Apply();

            // The previous target and active texture are restored so other rendering is not
            // redirected. The temporary render texture is released and destroyed at once.
            PreviewCamera.targetTexture = previousTarget;
            RenderTexture.active = previousActive;
            renderTexture.Release();
            Destroy(renderTexture);
        }

        #endregion
    }
}
