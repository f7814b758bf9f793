/*
 * Maps each handled SDKPrefsKey member to the string used as its stored key; any member without a
 * case gets an empty string.
 */
namespace RaldaVio.SDK.Helpers
{
	public static class SDKPrefsKeyHelper
	{
		public static string ToKey(this SDKPrefsKey prefsKey)
		{
			switch (prefsKey)
			{
				case SDKPrefsKey.BUNDLE_TYPE_KEY:
					return "UploadedBundleType";
				case SDKPrefsKey.BUNDLE_DTO_KEY:
					return "UploadedBundleDTO";
				case SDKPrefsKey.WORLD_PREVIEW_CAM_POS:
					return "WorldPreviewCameraPos";	
				case SDKPrefsKey.ASSET_BUNDLE_MD5_HASH:
					return "AssetBundleHash";
				default:
					break;
			}
			return string.Empty;
		}
	}
}
