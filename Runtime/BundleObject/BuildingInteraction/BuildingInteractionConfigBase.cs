/*
 * Base component for one interaction on a building item: it holds a back-reference to its
 * BuildingInteractionObject, set through Init, and reports that object's interaction type.
 * Validate passes by default, and subclasses override it to add their own checks.
 */
using UnityEngine;

namespace RaldaVio.SDK.BundleObject.BuildingInteraction
{
	[DisallowMultipleComponent]
	public class BuildingInteractionConfigBase : MonoBehaviour
	{
		/// <summary>
		/// Reads through InteractionObj, so Init must have run first; while InteractionObj is null
		/// this throws.
		/// </summary>
		public BuildingInteractionType GetInteractionType => InteractionObj.InteractionType;

		[HideInInspector]
		public BuildingInteractionObject InteractionObj;


		public virtual void Start()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void Clear()
		{
		}

		public virtual (bool isValid, string errorMsg) Validate()
		{
			return (true, string.Empty);
		}
		
		public void Init(BuildingInteractionObject interactionObj)
		{
			InteractionObj = interactionObj;
		}
	}
}
