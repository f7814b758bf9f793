/*
 * Sitting interaction settings: a seat transform and a preview flag. Validate requires a Collider
 * on the same object before the base check, and Clear destroys the seat transform's whole
 * GameObject.
 */
using RaldaVio.SDK.DTO.Validation;
using UnityEngine;

namespace RaldaVio.SDK.BundleObject.BuildingInteraction
{
	public class SittingInteractionConfig : BuildingInteractionConfigBase
	{
		[HideInInspector]
		public bool IsVisualise;

		[HideInInspector]
		public Transform SittingTransform;

		public const BuildingInteractionType InteractionType = BuildingInteractionType.SITTING;

		public override (bool isValid, string errorMsg) Validate()
		{
			if (GetComponent<Collider>() == null)
			{
				return (false, "You need to have collider on item with sitting config.");
			}

			return base.Validate();
		}

		public override void Clear()
		{
			if (SittingTransform != null) Object.DestroyImmediate(SittingTransform.gameObject);
		}
	}
}
