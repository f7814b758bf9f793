/*
 * Pairs an interaction type with the scene object it applies to and the config component attached
 * for it. SelectObj adds the matching config component to the chosen object and links it back
 * through Init; EditObj does that only when no config exists yet, and DeleteObj clears and
 * destroys the config. Validate checks that the object and the config are both set before handing
 * over to the config's own checks.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.BundleObject.BuildingInteraction
{
	[Serializable]
	public class BuildingInteractionObject
	{
		public BuildingInteractionType InteractionType;
		public GameObject InteractionObj;

		public BuildingInteractionConfigBase InteractionConfig;


		public BuildingInteractionObject()
		{
		}

		public BuildingInteractionObject(BuildingInteractionType interactionType)
		{
			InteractionType = interactionType;
		}

		public bool IsHaveInteractionObj() =>
			InteractionObj != null;

		public bool IsHaveInteractionConfig() =>
			InteractionConfig != null;

		public T GetInteractionConfig<T>() where T : BuildingInteractionConfigBase
		{
			// Returns null when no config is set, and also when the config is not a T.
			return IsHaveInteractionConfig() == false ? null : InteractionConfig as T;
		}

		public (bool isValid, string errorMsg) Validate()
		{
			(bool isValid, string errorMsg) result = (false, string.Empty);

			if (IsHaveInteractionObj() == false)
			{
				result.errorMsg = "Please select interaction object first.";
				return result;
			}

			if (IsHaveInteractionConfig() == false)
			{
				result.errorMsg = "Please edit interaction config first.";
				return result;
			}

			return InteractionConfig.Validate();
		}

		public void SelectObj(GameObject selectedObject)
		{
			InteractionObj = selectedObject;

			// Only DOOR and SITTING add a component; for any other type InteractionConfig keeps
			// whatever it held before.
			switch (InteractionType)
			{
				case BuildingInteractionType.DOOR:
					InteractionConfig = InteractionObj.AddComponent<DoorInteractionConfig>();
					((DoorInteractionConfig)InteractionConfig).StartDoorRotation = InteractionObj.transform.localEulerAngles;
					break;
				case BuildingInteractionType.SITTING:
					InteractionConfig = InteractionObj.AddComponent<SittingInteractionConfig>();
					break;
			}

			InteractionConfig.Init(this);
		}

		public void EditObj()
		{
			if (IsHaveInteractionConfig() == false)
				SelectObj(InteractionObj);
		}

		public void DeleteObj()
		{
			if (InteractionConfig == null) return;
			InteractionConfig.Clear();
			GameObject.DestroyImmediate(InteractionConfig);
		}
	}
}
