/*
 * Validation modes for building items; ENABLE_4K_TEXTURES implicitly equals 1 after DEFAULT.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum BuildingItemValidationMode
	{
		DEFAULT = 0,
		ENABLE_4K_TEXTURES
	}
}
