/*
 * Eye tracking choices; the non-NONE values are the single bits 2 and 4.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum EyeTrackingType
	{
		NONE = 0,
		VIVE_SRANIPAL = 1 << 1,
		VIVE_SRANIPAL_V2 = 1 << 2
	}
}
