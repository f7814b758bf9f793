// Stand-in host API for loaders: sets asset data that Unity's own API only reads (shaders, clips, humanoid bones).
using UnityEngine;

namespace UnityEngine.StandIn
{
    public static class Assets
    {
        /// <summary>Makes Shader.Find(name) return a shader with these properties (replaces one of the same name).</summary>
        public static Shader RegisterShader(string name, int passCount, int renderQueue, string[] textureProperties, string[] otherProperties)
        {
            return Shader.Register(name, passCount, renderQueue, textureProperties, otherProperties);
        }

        public static void SetClipLength(AnimationClip clip, float seconds)
        {
            clip.m_Length = seconds;
        }

        public static void SetAnimationClips(RuntimeAnimatorController controller, AnimationClip[] clips)
        {
            controller.m_Clips = clips ?? new AnimationClip[0];
        }

        /// <summary>Maps a humanoid bone of the animator (null removes it); Animator.isHuman is true once a bone is mapped.</summary>
        public static void SetHumanBone(Animator animator, HumanBodyBones bone, Transform transform)
        {
            if (ReferenceEquals(transform, null))
                animator.m_Bones.Remove(bone);
            else
                animator.m_Bones[bone] = transform;
        }
    }
}
