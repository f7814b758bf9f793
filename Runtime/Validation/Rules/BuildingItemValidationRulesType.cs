/*
 * Building item rule kinds numbered from PRICE = 1; MAX follows RENDER_QUEUE = 11, so it equals
 * 12.
 */
using System;

namespace RaldaVio.SDK.Validation.Rules
{
	[Serializable]
	public enum BuildingItemValidationRulesType
	{
		PRICE = 1,
		POLYGONS,
		MESHES,
		MATERIAL_SLOTS,
		ANIMATORS,
		LIGHTS,
		BOX_COLLIDERS,
		MESH_COLLIDERS,
		NUMBER_OF_PASSES,
		TEXTURE_RESOLUTION,
		RENDER_QUEUE,
		MAX
	}
}
