/*
 * World size tiers numbered 0 to 6, each base size followed by its _FE entry.
 */
using System;

namespace RaldaVio.SDK.BundleObject
{
	[Serializable]
	public enum BaseWorldType
	{
		NONE = 0,
		S = 1,
		S_FE = 2,
		M = 3,
		M_FE = 4,
		XL = 5,
		XL_FE = 6
	}
}
