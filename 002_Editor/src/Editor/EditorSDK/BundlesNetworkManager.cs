using System;
using RaldaVio.SDK.EditorSDK;
using RaldaVio.SDK.EditorSDK.Controllers;
using UnityEngine;
using UnityEngine.Networking;

namespace RaldaVio.SDK
{
    public class BundlesNetworkManager
    {
        public static void GetAssetBundles(Action<string> success, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                var requestUrl = "https://imprt.example/avatars/api/Bundle/" + DataController.GetUserID;
                
                CreateGetRequest(requestUrl, success, error);
            });            
        }

        public static void RemoveAssetBundle(int bundleID, Action success, Action<string> error = null)
        {
            CheckConnection(() =>
            {
                var requestUrl = "https://imprt.example/avatars/api/Bundle?id=" + bundleID;
                
                var www = UnityWebRequest.Delete(requestUrl);
                www.SetRequestHeader("Authorization", DataController.GetToken);
                www.downloadHandler = new DownloadHandlerBuffer();
            
                var asyncOperation = www.SendWebRequest();
                asyncOperation.completed += _ =>
                {
                    if (www.isNetworkError || www.isHttpError)
                    {
                        if (!string.IsNullOrEmpty(www.downloadHandler.text))
                        {
                            error?.Invoke(www.downloadHandler.text);
                        }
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
                var requestUrl = "https://imprt.example/avatars/api/Bundle/preview/" + avatarID;
                
                var www = UnityWebRequest.Get(requestUrl);
                www.SetRequestHeader("Authorization", DataController.GetToken);
                www.timeout = 30;
            
                var asyncOperation = www.SendWebRequest();
                asyncOperation.completed +=  _ =>
                {
                    if (www.isNetworkError || www.isHttpError)
                    {
                        if (!string.IsNullOrEmpty(www.downloadHandler.text))
                        {
                            error?.Invoke(www.downloadHandler.text);
                        }
                    }
                    else
                    {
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
                var requestUrl = "https://imprt.example/avatars/api/Rules";
                
                CreateGetRequest(requestUrl, success, error);
            });            
        }

        private static void CreateGetRequest(string requestUrl, Action<string> success, Action<string> error)
        {
            var www = UnityWebRequest.Get(requestUrl);
            www.SetRequestHeader("Authorization", DataController.GetToken);
            www.timeout = 30;
            var asyncOperation = www.SendWebRequest();
            asyncOperation.completed +=  _ =>
            {
                if (www.isNetworkError || www.isHttpError)
                {
                    if (!string.IsNullOrEmpty(www.downloadHandler.text))
                    {
                        error?.Invoke(www.downloadHandler.text);
                    }
                }
                else
                {
                    success?.Invoke(www.downloadHandler.text);
                }

                www.Dispose();
                www = null;
            };
        }
        
        private static void CheckConnection(Action callback)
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
    }
}
