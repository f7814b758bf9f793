/*
 * Keys naming saved SDK values, with implicit values 0 to 3 in order.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum SDKPrefsKey
	{
		BUNDLE_TYPE_KEY,
		BUNDLE_DTO_KEY,
		WORLD_PREVIEW_CAM_POS,
		ASSET_BUNDLE_MD5_HASH
	}
}
