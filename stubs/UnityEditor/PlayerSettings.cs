// Stand-in for Unity's UnityEditor.PlayerSettings and the build enums (the Unity Editor is not available here).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    public enum BuildTargetGroup
    {
        Unknown = 0,
        Standalone = 1,
        iOS = 4,
        Android = 7,
        WebGL = 13
    }

    public enum BuildTarget
    {
        StandaloneOSX = 2,
        StandaloneWindows = 5,
        iOS = 9,
        Android = 13,
        StandaloneWindows64 = 19,
        WebGL = 20,
        StandaloneLinux64 = 24
    }

    public enum ApiCompatibilityLevel
    {
        NET_2_0 = 1,
        NET_2_0_Subset = 2,
        NET_4_6 = 3,
        NET_Web = 4,
        NET_Micro = 5,
        NET_Standard_2_0 = 6
    }

    public enum StereoRenderingPath
    {
        MultiPass = 0,
        SinglePass = 1,
        Instancing = 2
    }

    public enum BuildAssetBundleOptions
    {
        None = 0,
        UncompressedAssetBundle = 1,
        DisableWriteTypeTree = 8,
        DeterministicAssetBundle = 16,
        ForceRebuildAssetBundle = 32,
        ChunkBasedCompression = 256,
        StrictMode = 512
    }

    public enum InteractionMode
    {
        AutomatedAction = 0,
        UserAction = 1
    }

    public sealed class PlayerSettings : Object
    {
        private static readonly Dictionary<BuildTargetGroup, ApiCompatibilityLevel> s_ApiLevels = new Dictionary<BuildTargetGroup, ApiCompatibilityLevel>();

        public static StereoRenderingPath stereoRenderingPath { get; set; } = StereoRenderingPath.MultiPass;

        public static ApiCompatibilityLevel GetApiCompatibilityLevel(BuildTargetGroup buildTargetGroup)
        {
            return s_ApiLevels.TryGetValue(buildTargetGroup, out ApiCompatibilityLevel level) ? level : ApiCompatibilityLevel.NET_Standard_2_0;
        }

        public static void SetApiCompatibilityLevel(BuildTargetGroup buildTargetGroup, ApiCompatibilityLevel value)
        {
            s_ApiLevels[buildTargetGroup] = value;
        }
    }
}
