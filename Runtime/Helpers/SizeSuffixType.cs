/*
 * Size unit names in ascending order, from Byte 0 to PB 5.
 */
using System;

namespace RaldaVio.SDK.Helpers
{
	[Serializable]
	public enum SizeSuffixType
	{
		Byte,
		KB,
		MB,
		GB,
		TB,
		PB
	};
}
