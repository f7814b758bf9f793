/*
 * Door interaction settings kept on the door's object: the transforms that make up the door, its
 * starting rotation, an opening angle and preview flags. UpdateRotationValue applies either the
 * start rotation alone or the start rotation followed by a yaw of Angle degrees, depending on
 * IsDoorOpened2DMode; ResetRotationValue restores the start rotation. Validate requires all three
 * door transforms before falling back to the base check.
 */
using RaldaVio.SDK;
using UnityEngine;

namespace RaldaVio.SDK.BundleObject.BuildingInteraction
{
    public class DoorInteractionConfig : BuildingInteractionConfigBase
    {
        [HideInInspector]
        public DoorOpeningType DoorOpeningType;

        [HideInInspector]
        public Transform DoorTransform;

        [HideInInspector]
        public Transform DoorMeshTransform;

        [HideInInspector]
        public Transform DoorHandleTransform;

        /// <summary>
        /// Filled by BuildingInteractionObject.SelectObj from the object's local Euler angles when
        /// this config is added.
        /// </summary>
        [HideInInspector]
        public Vector3 StartDoorRotation;

        [HideInInspector]
        public Vector3 StartDoorHandlePosition;

        /// <summary>
        /// Degrees turned about the local up axis when the door is shown open.
        /// </summary>
        [HideInInspector]
        public float Angle;

        [HideInInspector]
        public bool IsVisualise2DMode;

        [HideInInspector]
        public bool IsDoorOpened2DMode;

        [HideInInspector]
        public bool IsVisualiseVRMode;

        //////////////////////////////////////////// ROTATE DOOR ///////////////////////////////////////////////

        [HideInInspector]
        public float Offset;

        [HideInInspector]
        public float OpenAngle;

        [HideInInspector]
        public float CloseAngle;

        [HideInInspector]
        public float Visualise;

        [HideInInspector]
        public float DoorOffset;


        /// <summary>
        /// Only ROTATION changes the transform; any other opening type leaves it untouched.
        /// </summary>
        public void UpdateRotationValue()
        {
            switch (DoorOpeningType)
            {
                case DoorOpeningType.ROTATION:
                    {
                        if (DoorTransform == null)
                            return;

                        // The yaw is applied after the start rotation, in the door's own frame;
                        // e.g. start (0,90,0) with Angle 30 gives a local yaw of 120.
                        if (IsDoorOpened2DMode)
                            DoorTransform.localRotation = Quaternion.Euler(StartDoorRotation) * Quaternion.Euler(Vector3.up * Angle);
                        else
                            DoorTransform.localRotation = Quaternion.Euler(StartDoorRotation);
                        break;
                    }
            }
        }

        public void ResetRotationValue()
        {
            if (DoorTransform == null)
                return;

            DoorTransform.localRotation = Quaternion.Euler(StartDoorRotation);
        }

        public override (bool isValid, string errorMsg) Validate()
        {
            if (DoorTransform == null || DoorMeshTransform == null || DoorHandleTransform == null)
            {
                return (false, "Door config is not setup completely.");
            }

            return base.Validate();
        }
    }
}
