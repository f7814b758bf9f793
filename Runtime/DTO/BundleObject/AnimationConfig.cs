/*
 * Holds an animator controller reference and an open flag, and reports whether an animator is set
 * and whether it has any animation clips.
 */
using RaldaVio.SDK.BundleObject;
using System;
using UnityEditor.Animations;
using UnityEngine;

namespace RaldaVio.SDK.DTO.BundleObject
{
    [Serializable]
    public class AnimationConfig
    {
        public RuntimeAnimatorController AnimatorRef;        
        public bool IsOpen;

        public bool IsHaveAnimator
        {
            // Converts through UnityEngine.Object's bool operator, so an unassigned or destroyed
            // controller counts as missing.
            get { return AnimatorRef;}
        }

        public bool IsHaveAnimationClips
        {
            get {
                if (!IsHaveAnimator) return false;
                if (AnimatorRef.animationClips == null || AnimatorRef.animationClips.Length == 0) return false;
                return true;
            }
        }
    }
}
