/*
 * Base class for the extra data stored with a bundle. Its constructor stamps the current SDK
 * version string and the running Unity version, and GetVersionSDK wraps the stored string in a
 * VersionSDK.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.DTO.BundleObject.Additional
{
    [Serializable]
    public class BundleObjectAddtionalDataBase
    {
        public string VersionSDK;
        public string UnityVersion;

        public BundleObjectAddtionalDataBase() {
            VersionSDK = EditorSDK.Controllers.DataController.CURRENT_VERSION_SDK;
            this.UnityVersion = Application.unityVersion;
        }

        public VersionSDK GetVersionSDK()
        {
            return new VersionSDK(VersionSDK);
        }
    }
}
