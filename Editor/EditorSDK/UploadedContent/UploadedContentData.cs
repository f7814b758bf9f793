/*
 * Fetches the list of uploaded asset bundles and filters it by content type.
 * UploadedContentManager asks NetworkManager for the bundles. In the response callback,
 * UploadedContentData parses the JSON array into a container, then the manager raises
 * OnDownloadedContent. GetContentByType then returns the entries whose contentType matches the
 * enum name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.Managers;
using UnityEditor;

namespace RaldaVio.SDK.EditorSDK.UploadedContent
{
    [Serializable]
    public class UploadedContentData
    {
        public UploadedContentContainer Container = null;
        /// <summary>
        /// Null until SetupData has run once.
        /// </summary>
        public List<AssetBundleDTO> Content => Container?.Content;

        public void SetupData(string response)
        {
            if (Container == null) Container = new UploadedContentContainer();
            Container?.Clear();
            
            // The response is a bare JSON array, which EditorJsonUtility cannot parse on its own.
            // It is wrapped as the Content field of an object so it fills the container's list.
            EditorJsonUtility.FromJsonOverwrite("{\"Content\":" + response + "}", Container);
        }
    }
    
    [Serializable]
    public class UploadedContentContainer
    {
        public List<AssetBundleDTO> Content;
        public void Clear()
        {
            Content?.Clear();
        }
    }
    
    [Serializable]
    public class AssetBundleDTO
    {
        public int id;
        public string name;
        public string gender;
        public string description;
        public string contentType;
        public string previewContent;
        public string fileLink;
        public string userId;
        public bool isPublic;
        public string author;
    }

    public class UploadedContentManager
    {
        private UploadedContentData _uploadedContent;

        public event Action OnDownloadedContent;
        
        public UploadedContentManager()
        {
            _uploadedContent = new UploadedContentData();
        }

        public void StartDownloadContent()
        {
            NetworkManager.GetAssetBundles(GetAssetBundlesResponse);
        }
        
        private void GetAssetBundlesResponse(string response)
        {
            _uploadedContent.SetupData(response);
            OnDownloadedContent?.Invoke();
        }

        public List<AssetBundleDTO> GetContentByType(BundleObjectType contentType)
        {
            if (_uploadedContent != null && _uploadedContent.Content != null && _uploadedContent.Content.Count > 0)
            {
                // Compares strings, so an entry matches only when contentType equals the enum name
                // exactly, for example "Avatar" for BundleObjectType.Avatar.
                return _uploadedContent.Content.Where(x => x.contentType == contentType.ToString()).ToList();

            }
            // Returns null, not an empty list, when nothing has been downloaded or the list is
            // empty. A non-empty list with no matches returns an empty list.
            return null;
        }
    }
}
