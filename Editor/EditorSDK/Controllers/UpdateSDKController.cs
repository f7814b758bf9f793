/*
 * Checks the server for the SDK version, downloads the package and imports it, keeping progress in
 * public properties that a window can poll. CheckUpdateSDK must finish first, because it supplies
 * the server version and the package link. GetActualVersionSDK then downloads, and UpdateSDK
 * imports only once the download has finished. While SubscribeToEvents is in effect, download
 * progress is copied from the request on every editor update.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.Networking;

namespace RaldaVio.SDK.EditorSDK.Controllers
{
    /// <summary>
    /// Asks the server for the current SDK version, downloads the newer package and imports it.
    /// </summary>
    public class UpdateSDKController
    {
        #region Events

        /// <summary>
        /// Raised when the check is done: true when the SDK in use is the current one.
        /// </summary>
        public event Action<bool> OnChecked;

        #endregion

        #region Properties

        public bool IsCheckDone { get; private set; }
        public bool IsActualVersionSDK { get; private set; }
        public bool IsStartDownload { get; private set; }
        public bool IsDownloaded { get; private set; }
        public VersionSDK ServerVersionSDK { get; private set; }
        public int DownloadProgress { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Set by CheckUpdateSDK from the server's answer. While it is empty, GetActualVersionSDK
        /// returns at once.
        /// </summary>
        private string _packageLink;
        private string _packagePath;
        /// <summary>
        /// Non-null only while a download is running; UpdateDownloadProgress reads it.
        /// </summary>
        private UnityWebRequest _downloadRequest;

        #endregion

        #region Events subscription

        public void SubscribeToEvents()
        {
            EditorApplication.update += UpdateDownloadProgress;
        }

        public void UnsubscribeFromEvents()
        {
            EditorApplication.update -= UpdateDownloadProgress;
        }

        /// <summary>
        /// Percent from 0 to 100. The cast truncates, so a downloadProgress of 0.473 gives 47.
        /// </summary>
        private void UpdateDownloadProgress()
        {
            if (_downloadRequest != null && !IsDownloaded)
                DownloadProgress = (int)(_downloadRequest.downloadProgress * 100);
        }

        #endregion

        #region Check, download and update

        public void CheckUpdateSDK()
        {
            // If the request fails, this stays false and OnChecked is not raised.
            IsCheckDone = false;

            var request = UnityWebRequest.Get(URLContainer.BASE_IMPORT_ADDRESS + URLContainer.ACTUAL_VERSION_SDK);
            request.SendWebRequest().completed += operation =>
            {
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError("Can`t check the SDK version: " + request.error);
                    request.Dispose();
                    return;
                }

                var answer = JObject.Parse(request.downloadHandler.text);
                request.Dispose();

                ServerVersionSDK = new VersionSDK((string)answer["version"]);
                _packageLink = (string)answer["link"];
                // The SDK counts as current unless the server version is greater, so an equal or
                // lower server version also counts as current.
                IsActualVersionSDK = !(ServerVersionSDK > DataController.CurrentVersionSDK);
                IsCheckDone = true;

                OnChecked?.Invoke(IsActualVersionSDK);
            };
        }

        /// <summary>
        /// Downloads the package of the server's version.
        /// </summary>
        public void GetActualVersionSDK()
        {
            // IsStartDownload stays true after a successful download, so only one download happens
            // per controller. After a failure it is cleared so the download can be tried again.
            if (IsStartDownload || string.IsNullOrEmpty(_packageLink))
                return;

            IsStartDownload = true;
            DownloadProgress = 0;

            _downloadRequest = UnityWebRequest.Get(_packageLink);
            _downloadRequest.SendWebRequest().completed += operation =>
            {
                // Clearing the field first stops UpdateDownloadProgress from reading the finished
                // request.
                var request = _downloadRequest;
                _downloadRequest = null;

                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError("Can`t download the SDK: " + request.error);
                    IsStartDownload = false;
                    request.Dispose();
                    return;
                }

                // The package is written to the Temp folder beside Assets, and its file name
                // includes the server version.
                var folder = Path.GetFullPath(Path.Combine(Application.dataPath, "..", "Temp"));
                Directory.CreateDirectory(folder);
                _packagePath = Path.Combine(folder, $"RaldaVio_SDK_{ServerVersionSDK}.unitypackage");
                File.WriteAllBytes(_packagePath, request.downloadHandler.data);
                request.Dispose();

                // Set explicitly, because the update handler no longer reads progress once the
                // request field is cleared.
                DownloadProgress = 100;
                IsDownloaded = true;
            };
        }

        /// <summary>
        /// Imports the downloaded package into the project.
        /// </summary>
        public void UpdateSDK()
        {
            if (!IsDownloaded)
            {
                Debug.LogError("Download the new SDK first.");
                return;
            }

            // Passing false imports without showing the interactive import dialog.
            AssetDatabase.ImportPackage(_packagePath, false);
        }

        #endregion
    }
}
