// Stand-in for Unity's UnityEngine.AssetBundleManifest (bundle names and hashes of a build).
namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        internal string[] m_Bundles = new string[0];

        public AssetBundleManifest()
        {
        }

        public AssetBundleManifest(string[] bundleNames)
        {
            m_Bundles = bundleNames ?? new string[0];
        }
    }
}
