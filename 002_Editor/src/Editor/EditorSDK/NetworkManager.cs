using System;
using System.Collections;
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
                var requestUrl = URLContainer.BASE_IMPORT_ADDRESS + "api/Bundle/" + DataController.GetUserID;
                
                CreateGetRequest(requestUrl, success, error);
            });            
        }

        public static void RemoveAssetBundle(int bundleID, Action success, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                var requestUrl = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.REMOVE_BUNDLE + bundleID;

                CreateDeleteRequest(requestUrl, _ => success?.Invoke(), error);
            });
        }

        public static void GetCustomAvatarImagePreview(int avatarID, Action<byte[]> previewResponse, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                var requestUrl = URLContainer.BASE_IMPORT_ADDRESS + "api/Bundle/preview/" + avatarID;
                
                CreateGetRequest(requestUrl, previewResponse, error);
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

        /// <summary>GET; the answer as text. With a header (e.g. OpenSea's API key) that header is sent instead of the user's token.</summary>
        public static void CreateGetRequest(string requestUrl, Action<string> success, Action<string> error, string headerName = null, string headerValue = null)
        {
            var www = UnityWebRequest.Get(requestUrl);
            if (string.IsNullOrEmpty(headerName)) SetToken(www);
            else www.SetRequestHeader(headerName, headerValue);
            Send(www, () => success?.Invoke(www.downloadHandler.text), error);
        }

        /// <summary>GET; the answer as bytes (e.g. a preview image).</summary>
        public static void CreateGetRequest(string requestUrl, Action<byte[]> success, Action<string> error)
        {
            var www = UnityWebRequest.Get(requestUrl);
            SetToken(www);
            Send(www, () => success?.Invoke(www.downloadHandler.data), error);
        }

        public static void CreateDeleteRequest(string requestUrl, Action<string> success, Action<string> error)
        {
            var www = UnityWebRequest.Delete(requestUrl);
            www.downloadHandler = new DownloadHandlerBuffer();
            SetToken(www);
            Send(www, () => success?.Invoke(www.downloadHandler.text), error);
        }

        /// <summary>Coroutine: POSTs the form (plus the DTO JSON as field "assetBundleInfo"), reporting upload progress 0..1.</summary>
        public static IEnumerator CreatePostRequest(string requestUrl, Action<string> success, Action<string> error, Action<float> progress, WWWForm form, string json)
        {
            if (!string.IsNullOrEmpty(json))
                form.AddField(ASSET_BUNDLE_INFO_FIELD, json);

            var www = UnityWebRequest.Post(requestUrl, form);
            SetToken(www);
            var asyncOperation = www.SendWebRequest();
            while (!asyncOperation.isDone)
            {
                progress?.Invoke(www.uploadProgress);
                yield return null;
            }

            progress?.Invoke(1f);
            Finish(www, () => success?.Invoke(www.downloadHandler.text), error);
        }
        
        public static void CheckConnection(Action callback)
        {
            if (!IsInternetConnectionActive())
            {
                Debug.Log("No internet connection");
                return;
            }

            callback?.Invoke();
        }
        
        private static bool IsInternetConnectionActive() =>
            Application.internetReachability != NetworkReachability.NotReachable;

        private static void SetToken(UnityWebRequest www)
        {
            string token = DataController.User != null ? DataController.GetToken : null;
            if (!string.IsNullOrEmpty(token))
                www.SetRequestHeader("Authorization", token);
        }

        private static void Send(UnityWebRequest www, Action onSuccess, Action<string> error)
        {
            www.timeout = 30;
            var asyncOperation = www.SendWebRequest();
            asyncOperation.completed += _ => Finish(www, onSuccess, error);
        }

        private static void Finish(UnityWebRequest www, Action onSuccess, Action<string> error)
        {
            if (www.isNetworkError || www.isHttpError)
            {
                string text = www.downloadHandler?.text;
                error?.Invoke(string.IsNullOrEmpty(text) ? www.error : text);
            }
            else
            {
                onSuccess?.Invoke();
            }

            www.Dispose();
        }
    }
}
