/*
 * Drives lip sync on an avatar, either by rotating a jaw bone or by setting one blend shape weight
 * on a skinned mesh, as chosen by Type. UpdateLipTrackingValue first checks IsCanDoLipSyncProcess.
 * It then writes the value as a blend shape weight, or turns it into a jaw rotation: StartRotation
 * followed by a turn about the chosen axis. ResetLipSyncProcess puts the mesh or the bone back in
 * its rest pose. The remaining properties and GetBlendShapeNames report whether the chosen target
 * is usable and what it offers.
 */
using RaldaVio.SDK.BundleObject;
using System;
using UnityEngine;

namespace RaldaVio.SDK.DTO.BundleObject
{
    [Serializable]
    public class LipTrackingConfig
    {
        public LipTrackingType Type;
        #region Jaw Bone
        public Transform JawBone; // only for jaw                
        public Vector3 StartRotation;
        /// <summary>
        /// Jaw turn in degrees reached at a value of 100, or at a value of 0 when IsInverseWeigh is
        /// set.
        /// </summary>
        public float Angle;
        /// <summary>
        /// When set, the jaw turn runs from the full Angle at value 0 down to no turn at value 100.
        /// </summary>
        public bool IsInverseWeigh;
        public AxisType RotateAxisJaw;
        #endregion

        #region Morph
        public SkinnedMeshRenderer MorphMesh;// only for morph      
        public int BlendShapeIdForMorph; // only for morph blend shape id
        #endregion

        public float LipSyncValue = 0f;
        public bool IsOpen=false;
        public bool IsVisualise=false;


        /// <summary>
        /// Sets again the fields that their initializers already set. A config built this way has
        /// type NONE, so it is never enabled.
        /// </summary>
        public LipTrackingConfig() {

            LipSyncValue = 0f;
            IsOpen = false;
            Type = LipTrackingType.NONE;
            RotateAxisJaw = AxisType.X;
        }
        /// <summary>
        /// Only Type and JawBone are set here; Angle and StartRotation stay zero, so the jaw does
        /// not turn until they are assigned.
        /// </summary>
        public LipTrackingConfig(Transform jawBone) { 
            Type = LipTrackingType.JAW_BONE;
            JawBone = jawBone;
        }
        /// <summary>
        /// The blend shape id is not checked here; IsCanDoLipSyncProcess later rejects an id at or
        /// above the mesh's blend shape count.
        /// </summary>
        public LipTrackingConfig(SkinnedMeshRenderer meshRenderer, int blendShapeId )
        {
            Type = LipTrackingType.MORPH;
            MorphMesh = meshRenderer;
            BlendShapeIdForMorph = blendShapeId;
        }

        /// <summary>
        /// True when the chosen target exists: a morph mesh with at least one blend shape, or a jaw
        /// bone. NONE and any other type give false. The blend shape id is not checked here.
        /// </summary>
        public bool IsEnable
        {
            get {
                switch (Type)
                {
                    case LipTrackingType.MORPH:
                        return IsHaveBlendShapes;
                    case LipTrackingType.JAW_BONE:
                        // Uses the implicit UnityEngine.Object to bool conversion, which is false
                        // for a missing or destroyed bone.
                        return JawBone;                    
                }
                return false;
            }
        }
        public bool IsHaveBlendShapes
        {
            get {
                if (!MorphMesh) return false;

                // A renderer with no shared mesh, or a mesh with no blend shapes, cannot be
                // morphed.
                if (MorphMesh.sharedMesh == null || MorphMesh.sharedMesh.blendShapeCount <= 0) return false;

                return true;
            }
        }
        /// <summary>
        /// Stricter than IsEnable: for MORPH the blend shape id must also be below the mesh's
        /// count. For example, id 5 on a mesh with 5 shapes fails.
        /// </summary>
        public bool IsCanDoLipSyncProcess
        {
            get {

                switch (Type)
                {
                    case LipTrackingType.NONE:
                        return false;
                    case LipTrackingType.MORPH:
                        if (!MorphMesh) return false;
                        if (!IsHaveBlendShapes || MorphMesh.sharedMesh.blendShapeCount <= BlendShapeIdForMorph) return false;
                        if (IsHaveBlendShapes)
                        {
                            return true;
                        }
                        break;
                    case LipTrackingType.JAW_BONE:
                        if (JawBone == null) return false;
                        if (JawBone != null) return true;
                        break;
                }
                
                return false;
            }
        }
        

        /// <summary>
        /// MORPH passes the value straight to SetBlendShapeWeight. JAW_BONE divides it by 100
        /// first, so a value of 100 gives the full Angle.
        /// </summary>
        public void UpdateLipTrackingValue(float value)
        {
            if (!IsCanDoLipSyncProcess) return;

            switch (Type)
            {
                case LipTrackingType.MORPH:
                    if (MorphMesh == null) return;
                    if (!IsHaveBlendShapes) return;
                    MorphMesh.SetBlendShapeWeight(BlendShapeIdForMorph, value);
                    break;
                case LipTrackingType.JAW_BONE:
                    if (JawBone == null) return;                                  
                    // Example: value 25 with Angle 20 gives a 5 degree turn, or 15 degrees in
                    // inverse mode (20 * (1 - 0.25)).
                    JawBone.localRotation = GetDirectionByAxis(value / 100f);
                    break;
            }
        }
        /// <summary>
        /// The axis turn is composed after StartRotation, so the axis is taken in the bone's start
        /// orientation.
        /// </summary>
        private Quaternion GetDirectionByAxis(float value)
        {
            // Without a jaw bone, the identity rotation is returned.
            if (!JawBone) return Quaternion.Euler(Vector3.zero);
            
            // Update! Add inverse bool mode
            float weight;
            if (IsInverseWeigh) weight = Angle * (1 - value);
            else weight = Angle * value;

            return Quaternion.Euler(StartRotation) * Quaternion.Euler( GetAngleDirection(RotateAxisJaw, weight));
        }

        /// <summary>
        /// Maps the axis choice to a Euler vector. The inverse axes use the negative direction, so
        /// the same angle turns the other way; an unknown axis gives no turn.
        /// </summary>
        private Vector3 GetAngleDirection(AxisType axis, float angle)
        {
            switch (axis)
            {
                case AxisType.X:
                    return Vector3.right * angle;
                case AxisType.Y:
                    return Vector3.up * angle;
                case AxisType.Z:
                    return Vector3.forward * angle;
                case AxisType.InverseX:
                    return Vector3.left * angle;
                case AxisType.InverseY:
                    return Vector3.down * angle;
                case AxisType.InverseZ:
                    return Vector3.back * angle;
                default:
                    return Vector3.zero;
            }
        }
        /// <summary>
        /// Unlike GetAngleDirection, the inverse axes map to the positive axis here, and the full
        /// Angle is used unweighted.
        /// </summary>
        public Vector3 GetAngleByAxis
        {
            get { switch (RotateAxisJaw)
                {
                    case AxisType.X:
                    case AxisType.InverseX:
                        return Vector3.right * Angle;
                    case AxisType.Y:
                    case AxisType.InverseY:
                        return Vector3.up * Angle;
                    case AxisType.Z:
                    case AxisType.InverseZ:
                        return Vector3.forward * Angle;
                    default:
                        return Vector3.zero;
                }
            }
        }


        /// <summary>
        /// Returns null when there is no mesh. Otherwise it returns one name per blend shape in
        /// index order, so a name's position is the value to use for BlendShapeIdForMorph.
        /// </summary>
        public string[] GetBlendShapeNames()
        {
            if (MorphMesh == null || MorphMesh.sharedMesh == null) return null;
            Mesh mesh = MorphMesh.sharedMesh;
            string[] newBlendShapeNames = new string[mesh.blendShapeCount];
            for (int i = 0; i < mesh.blendShapeCount; i++)
            {
                newBlendShapeNames[i] = mesh.GetBlendShapeName(i);
            }
            return newBlendShapeNames;
        }

        /// <summary>
        /// MORPH zeroes every blend shape weight on the mesh, not only the tracked one. JAW_BONE
        /// returns to StartRotation. In inverse mode it instead adds the full-angle axis vector to
        /// the Euler start angles, since a value of 0 means a full turn there.
        /// </summary>
        public void ResetLipSyncProcess()
        {
            switch (Type)
            {                
                case LipTrackingType.MORPH:
                    if (MorphMesh == null || MorphMesh.sharedMesh == null) return;
                    Mesh mesh = MorphMesh.sharedMesh;
                    for (int i = 0; i < mesh.blendShapeCount; i++)
                            MorphMesh.SetBlendShapeWeight(i, 0f);
                    break;
                case LipTrackingType.JAW_BONE:
                    if (JawBone == null) return;
                    if(!IsInverseWeigh)
                        JawBone.localRotation = Quaternion.Euler( StartRotation);
                    else
                        JawBone.localRotation = Quaternion.Euler(StartRotation + GetAngleDirection(RotateAxisJaw, Angle));
                    break;
            }
        }
    }
}
