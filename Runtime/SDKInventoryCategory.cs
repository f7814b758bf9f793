/*
 * Ten inventory categories, numbered 0 to 9 in listed order.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum SDKInventoryCategory
	{
		Furniture,
		Trees,
		Fences,
		Plants,
		Houses,
		Interior,
		Shapes,
		Decor,
		Exterior,
		Other
	}
}
