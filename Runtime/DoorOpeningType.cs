/*
 * Door motion kinds; DoorInteractionConfig rotates the door only for ROTATION (2).
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum DoorOpeningType
	{
		NONE = 0,
		ROTATION = 2
	}
}
