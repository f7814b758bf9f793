/*
 * Lists avatar attribute kinds; MAX follows LIGHT_SOURCE = 6, so MAX equals 7.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum AvatarAttributeType
	{
		LIP_TRACKING = 3,
		FINGER_TRACKING = 4,
		DYNAMIC_BONES = 2,
		CUSTOM_ANIMATION = 1,
		CUSTOM_SHADERS = 5,
		LIGHT_SOURCE = 6,
		MAX
	}
}
