/*
 * Solana world tiers; apart from NONE and MORE_MAX, values run 75 to 600.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum SolanaWorldType
	{
		NONE = 0,
		MORE_MAX = 1,
		S = 75,
		S_FE = 100,
		M = 200,
		M_FE = 250,
		XL = 500,
		XL_FE = 600
	}
}
