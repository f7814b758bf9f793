/*
 * Sends the SDK's web requests to the import server and reports the results through success and
 * error callbacks. Every request carries the stored token in the Authorization header.
 * GetAssetBundles, RemoveAssetBundle, GetCustomAvatarImagePreview and GetRules go through
 * CheckConnection first. When there is no network, CheckConnection only logs, so neither callback
 * runs. On failure the error callback gets the response body when there is one, and otherwise the
 * request's error text. Each request is disposed after its callbacks have run.
 */
using System;
using System.Collections;
using RaldaVio.SDK.EditorSDK;
using RaldaVio.SDK.EditorSDK.Controllers;
using UnityEngine;
using UnityEngine.Networking;

namespace RaldaVio.SDK.Managers
{
    public class NetworkManager
    {
        /// <summary>Form field that carries the UploadedAssetBundleDTO JSON of CreatePostRequest.</summary>
        public const string ASSET_BUNDLE_INFO_FIELD = "assetBundleInfo";

        public static void GetAssetBundles(Action<string> success, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                // Lists the bundles belonging to the stored user id.
                var requestUrl = URLContainer.BASE_IMPORT_ADDRESS + "api/Bundle/" + DataController.GetUserID;
                
                CreateGetRequest(requestUrl, success, error);
            });            
        }

        public static void RemoveAssetBundle(int bundleID, Action success, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                var requestUrl = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.REMOVE_BUNDLE + bundleID;
                
                var www = UnityWebRequest.Delete(requestUrl);
                www.SetRequestHeader("Authorization", DataController.GetToken);
                // UnityWebRequest.Delete has no download handler by default; this buffer lets an
                // error body be read from the response.
                www.downloadHandler = new DownloadHandlerBuffer();
            
                var asyncOperation = www.SendWebRequest();
                asyncOperation.completed += _ =>
                {
                    if (www.isNetworkError || www.isHttpError)
                    {
                        error?.Invoke(string.IsNullOrEmpty(www.downloadHandler.text) ? www.error : www.downloadHandler.text);
                    }
                    else
                    {
                        success?.Invoke();
                    }

                    www.Dispose();
                    www = null;
                };
            });
        }

        public static void GetCustomAvatarImagePreview(int avatarID, Action<byte[]> previewResponse, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                var requestUrl = URLContainer.BASE_IMPORT_ADDRESS + "api/Bundle/preview/" + avatarID;
                
                var www = UnityWebRequest.Get(requestUrl);
                www.SetRequestHeader("Authorization", DataController.GetToken);
                // Timeout in seconds. A request that takes longer fails and goes to the error
                // callback.
                www.timeout = 30;
            
                var asyncOperation = www.SendWebRequest();
                asyncOperation.completed +=  _ =>
                {
                    if (www.isNetworkError || www.isHttpError)
                    {
                        error?.Invoke(string.IsNullOrEmpty(www.downloadHandler.text) ? www.error : www.downloadHandler.text);
                    }
                    else
                    {
                        // The raw response bytes are passed on as the preview image.
                        previewResponse?.Invoke(www.downloadHandler.data);
                    }

                    www.Dispose();
                    www = null;
                };
            });
        }
        
        public static void GetRules(Action<string> success, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                var requestUrl = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_RULES;
                
                CreateGetRequest(requestUrl, success, error);
            });            
        }

        public static void CreateGetRequest(string requestUrl, Action<string> success, Action<string> error, string headerName = null, string headerValue = null)
        {
            var www = UnityWebRequest.Get(requestUrl);
            www.SetRequestHeader("Authorization", DataController.GetToken);
            // The extra header is added only when a name is given.
            if (!string.IsNullOrEmpty(headerName)) www.SetRequestHeader(headerName, headerValue);
            www.timeout = 30;
            var asyncOperation = www.SendWebRequest();
            asyncOperation.completed +=  _ =>
            {
                if (www.isNetworkError || www.isHttpError)
                {
                    error?.Invoke(string.IsNullOrEmpty(www.downloadHandler.text) ? www.error : www.downloadHandler.text);
                }
                else
                {
                    success?.Invoke(www.downloadHandler.text);
                }

                www.Dispose();
                www = null;
            };
        }
        
        /// <summary>
        /// Byte overload: it sends the same request, but success gets the raw body and completion
        /// goes through Complete.
        /// </summary>
        public static void CreateGetRequest(string requestUrl, Action<byte[]> success, Action<string> error)
        {
            var www = UnityWebRequest.Get(requestUrl);
            www.SetRequestHeader("Authorization", DataController.GetToken);
            www.timeout = 30;
            www.SendWebRequest().completed += _ => Complete(www, () => success?.Invoke(www.downloadHandler.data), error);
        }

        public static void CreateDeleteRequest(string requestUrl, Action<string> success, Action<string> error)
        {
            var www = UnityWebRequest.Delete(requestUrl);
            www.SetRequestHeader("Authorization", DataController.GetToken);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 30;
            www.SendWebRequest().completed += _ => Complete(www, () => success?.Invoke(www.downloadHandler.text), error);
        }

        /// <summary>
        /// Posts the form with the bundle's DTO JSON as field ASSET_BUNDLE_INFO_FIELD, reporting the upload progress (0..1); run as a coroutine.
        /// </summary>
        public static IEnumerator CreatePostRequest(string requestUrl, Action<string> success, Action<string> error, Action<float> progress, WWWForm form, string json)
        {
            // The JSON is added to the caller's form, so that form object gains this field.
            form.AddField(ASSET_BUNDLE_INFO_FIELD, json);

            var www = UnityWebRequest.Post(requestUrl, form);
            www.SetRequestHeader("Authorization", DataController.GetToken);
            var asyncOperation = www.SendWebRequest();

            // Polled once per frame when run as a coroutine; progress reports the upload fraction
            // only.
            while (!asyncOperation.isDone)
            {
                progress?.Invoke(www.uploadProgress);
                yield return null;
            }

            // 1 is reported once the request is done, whether it succeeded or failed.
            progress?.Invoke(1f);
            Complete(www, () => success?.Invoke(www.downloadHandler.text), error);
        }

        /// <summary>
        /// Shared completion step. downloadHandler may be null here, so its text is read with a
        /// null check before falling back to the error text.
        /// </summary>
        private static void Complete(UnityWebRequest www, Action success, Action<string> error)
        {
            if (www.isNetworkError || www.isHttpError)
                error?.Invoke(string.IsNullOrEmpty(www.downloadHandler?.text) ? www.error : www.downloadHandler.text);
            else
                success?.Invoke();

            www.Dispose();
        }

        public static void CheckConnection(Action callback)
        {
            // Only reachability is checked: any carrier or local network counts, even when the
            // server itself cannot be reached.
            if (!IsInternetConnectionActive())
            {
                Debug.Log("No internet connection");
                return;
            }

            callback?.Invoke();
        }
        
        private static bool IsInternetConnectionActive() =>
            Application.internetReachability != NetworkReachability.NotReachable;
    }
}
