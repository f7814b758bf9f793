/*
 * Another world tier table holding only _FE sizes, valued from 100 to 600.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum FTXWorldType
	{
		NONE = 0,
		MORE_MAX = 1,
		S_FE = 100,
		M_FE = 250,
		XL_FE = 600
	}
}
