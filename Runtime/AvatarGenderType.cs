/*
 * Gender flags starting at bit 1, so the values are 2, 4 and 8.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	[Flags]
	public enum AvatarGenderType
	{
		FEMALE = 1 << 1,
		MALE = 1 << 2,
		OTHER = 1 << 3
	}
}
