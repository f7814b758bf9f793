// Stand-in for Unity's UnityEngine.Animator, RuntimeAnimatorController and AnimationClip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal float m_Length;

        public AnimationClip()
        {
        }

        /// <summary>Seconds; set by the asset loader through StandIn.Assets.SetClipLength.</summary>
        public float length
        {
            get { return m_Length; }
        }

    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_Clips = new AnimationClip[0];

        public RuntimeAnimatorController()
        {
        }

        /// <summary>Set by the asset loader through StandIn.Assets.SetAnimationClips.</summary>
        public virtual AnimationClip[] animationClips
        {
            get { return m_Clips; }
        }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<HumanBodyBones, Transform> m_Bones = new Dictionary<HumanBodyBones, Transform>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>True when a humanoid bone map was given (StandIn.Assets.SetHumanBone).</summary>
        public bool isHuman
        {
            get { return m_Bones.Count > 0; }
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone)
                throw new IndexOutOfRangeException("humanBoneId must be between 0 and " + HumanBodyBones.LastBone);
            return m_Bones.TryGetValue(humanBoneId, out Transform t) && t ? t : null;
        }
    }
}
