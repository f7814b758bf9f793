/*
 * Lip tracking methods besides NONE: MORPH is 2 and JAW_BONE is 4.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum LipTrackingType
	{
		NONE = 0,
		MORPH = 1 << 1,
		JAW_BONE = 1 << 2
	}
}
