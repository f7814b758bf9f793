/*
 * Ethereum world tiers; apart from NONE and MORE_MAX, values run 75 to 750.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum EtheriumWorldType
	{
		NONE = 0,
		MORE_MAX = 1,
		S = 75,
		S_FE = 125,
		M = 200,
		M_FE = 300,
		XL = 500,
		XL_FE = 750
	}
}
