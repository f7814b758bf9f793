// Stand-in for Unity's UnityEditor.PlayerSettings and the build enums (the Unity Editor is not available here).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.StandIn;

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

    // Unity keeps these in ProjectSettings/ProjectSettings.asset; the stand-in in ProjectSettings/StandInPlayerSettings.json.
    public sealed class PlayerSettings : Object
    {
        private static string s_LoadedFor;
        private static Dictionary<BuildTargetGroup, ApiCompatibilityLevel> s_ApiLevels = new Dictionary<BuildTargetGroup, ApiCompatibilityLevel>();
        private static StereoRenderingPath s_StereoRenderingPath = StereoRenderingPath.MultiPass;

        private sealed class Saved
        {
            public Dictionary<BuildTargetGroup, ApiCompatibilityLevel> ApiCompatibilityLevels = new Dictionary<BuildTargetGroup, ApiCompatibilityLevel>();
            public StereoRenderingPath StereoRenderingPath = StereoRenderingPath.MultiPass;
        }

        private static string FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(Engine.dataPath.TrimEnd('/', '\\')), "ProjectSettings", "StandInPlayerSettings.json"); }
        }

        private static void Load()
        {
            string file = FilePath;
            if (s_LoadedFor == file)
                return;
            s_LoadedFor = file;
            Saved saved = File.Exists(file) ? JsonConvert.DeserializeObject<Saved>(File.ReadAllText(file)) ?? new Saved() : new Saved();
            s_ApiLevels = saved.ApiCompatibilityLevels ?? new Dictionary<BuildTargetGroup, ApiCompatibilityLevel>();
            s_StereoRenderingPath = saved.StereoRenderingPath;
        }

        /// <summary>
        /// Every setter calls this, so each change reaches disk at once; Unity only marks its
        /// player settings dirty and writes them when the project is saved.
        /// </summary>
        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var saved = new Saved { ApiCompatibilityLevels = s_ApiLevels, StereoRenderingPath = s_StereoRenderingPath };
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(saved, Formatting.Indented, new StringEnumConverter()));
        }

        public static StereoRenderingPath stereoRenderingPath
        {
            get
            {
                Load();
                return s_StereoRenderingPath;
            }
            set
            {
                Load();
                s_StereoRenderingPath = value;
                Save();
            }
        }

        public static ApiCompatibilityLevel GetApiCompatibilityLevel(BuildTargetGroup buildTargetGroup)
        {
            Load();
            return s_ApiLevels.TryGetValue(buildTargetGroup, out ApiCompatibilityLevel level) ? level : ApiCompatibilityLevel.NET_Standard_2_0;
        }

        public static void SetApiCompatibilityLevel(BuildTargetGroup buildTargetGroup, ApiCompatibilityLevel value)
        {
            Load();
            s_ApiLevels[buildTargetGroup] = value;
            Save();
        }
    }
}
