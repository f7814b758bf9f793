/*
 * Bundle kinds with single-bit values 2, 4, 8 and 16; names appear in limit-check URLs.
 */
using System;

namespace RaldaVio.SDK.BundleObject
{
	[Serializable]
	public enum BundleObjectType
	{
		AVATAR = 1 << 1,
		BUILDING_ITEM = 1 << 2,
		INVENTORY_OBJECT = 1 << 3,
		DORRANIX_WORLD = 1 << 4
	}
}
