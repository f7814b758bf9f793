/*
 * Sends a built bundle to the import server as a form once NetworkManager.CheckConnection calls
 * back. The form carries the bundle file and a preview image. The content type picks the endpoint,
 * and the bundle description goes along as JSON. Both result handlers hide the progress view and
 * delete the bundle and zip through ClearResourcesFolder.
 */
using System.IO;
using UnityEditor;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Converters;

namespace RaldaVio.SDK.MonoBehaviours.Controllers
{
    public class UploadBundleController : MonoBehaviour
    {
       public UploadBundleUIController UploadViewRef;
       public UploadProgressView UploadProgressRef;
       /// <summary>
       /// The bundle file is read whole only when the callback runs, so bundlePath must still exist
       /// then; preview360Image is sent only for worlds.
       /// </summary>
       public void UploadBundle(UploadedAssetBundleDTO assetBundleInfo, string bundlePath, byte[] previewImage, byte[] preview360Image)
       {
                NetworkManager.CheckConnection(() =>
                {
                    var assetBundleJson = JsonConvert.SerializeObject(assetBundleInfo);
                    WWWForm form = new WWWForm();
                    form.AddBinaryData("file", File.ReadAllBytes(bundlePath));
                    form.AddBinaryData("preview", previewImage);
                    string urlAddress = URLContainer.BASE_IMPORT_ADDRESS;
                    // Avatars, building items and inventory objects share one endpoint. Worlds use
                    // their own endpoint and add the preview360 field. Any other type posts to the
                    // base address itself.
                    switch (assetBundleInfo.ContentType)
                    {
                        case BundleObjectType.AVATAR:
                        case BundleObjectType.BUILDING_ITEM:
                        case BundleObjectType.INVENTORY_OBJECT:
                        urlAddress += URLContainer.UPLOAD_BUNDLE;
                        break;
                        case BundleObjectType.DORRANIX_WORLD:
                        urlAddress += URLContainer.UPLOAD_WORLD_BUNDLE;
                        form.AddBinaryData("preview360", preview360Image);
                        break;
                        default:
                        break;
                    }
                    UploadProgressRef.Show();

                    StartCoroutine(NetworkManager.CreatePostRequest(urlAddress, SuccessBundleUploadResponse, ErrorBundleUploadResponse, ProgressBundleUploadResponse, form, assetBundleJson));
                });
        }

        private void SuccessBundleUploadResponse(string response)
        {
            UploadProgressRef.Hide();
            UploadViewRef?.ShowPopUp("Upload success!!", true);
            BuildAndUploadHelper.ClearResourcesFolder();
        }
        private void ErrorBundleUploadResponse(string response)
        {
            UploadProgressRef.Hide();
            // An empty response skips the popup and the log, but the local files are still
            // removed.
            if (!string.IsNullOrEmpty(response))
            {
                UploadViewRef?.ShowPopUp("Upload error!!", true);
                Debug.LogError($"Upload bundle error : {response}");
            }
            BuildAndUploadHelper.ClearResourcesFolder();
        }
        private void ProgressBundleUploadResponse(float progress)
        {
            UploadProgressRef.SetValue(progress);
        }
    }
}
