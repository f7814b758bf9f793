/*
 * Interaction kinds; SITTING is implicit and follows DOOR = 2, so it equals 3.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum BuildingInteractionType
	{
		NONE = 0,
		DOOR = 2,
		SITTING
	}
}
