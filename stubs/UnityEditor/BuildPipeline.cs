// Stand-in for Unity's UnityEditor.BuildPipeline, AssetBundleBuild, PrefabUtility, SceneManagement.EditorSceneManager
// and Animations.AnimatorController (the Unity Editor is not available here).
// A bundle file here is a plain archive of its assets' bytes ("UnityFS-StandIn", count, then per asset: path, length, bytes);
// prefabs and scenes are the stand-in's JSON scene description (see StandIn/SceneFile.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEditor.StandIn;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public struct AssetBundleBuild
    {
        public string assetBundleName;
        public string[] assetNames;
    }

    public class BuildPipeline
    {
        /// <summary>
        /// The options argument is ignored here, so compression and the other build options have no
        /// effect, unlike in Unity.
        /// </summary>
        public static AssetBundleManifest BuildAssetBundles(string outputPath, AssetBundleBuild[] builds, BuildAssetBundleOptions assetBundleOptions, BuildTarget targetPlatform)
        {
            if (!Directory.Exists(outputPath))
            {
                Debug.LogError("Manifest AssetBundle name \"" + Path.GetFileName(outputPath) + "\" output folder \"" + outputPath + "\" doesn't exist.");
                return null;
            }
            var names = new List<string>();
            var manifest = new StringBuilder("ManifestFileVersion: 0\nAssetBundleManifest:\n  AssetBundleInfos:\n");
            foreach (AssetBundleBuild build in builds ?? new AssetBundleBuild[0])
            {
                if (string.IsNullOrEmpty(build.assetBundleName))
                    continue;
                string bundle = build.assetBundleName.ToLowerInvariant();
                var assets = new List<string>();
                using (var writer = new BinaryWriter(File.Create(Path.Combine(outputPath, bundle))))
                {
                    var files = new List<KeyValuePair<string, byte[]>>();
                    foreach (string name in build.assetNames ?? new string[0])
                    {
                        string path = AssetDatabase.Normalize(name);
                        string full = path == null ? null : AssetDatabase.ToFull(path);
                        if (full == null || !File.Exists(full))
                        {
                            Debug.LogError("Asset '" + name + "' can't be added to the AssetBundle '" + bundle + "': it doesn't exist.");
                            continue;
                        }
                        files.Add(new KeyValuePair<string, byte[]>(path, File.ReadAllBytes(full)));
                        assets.Add(path);
                    }
                    writer.Write("UnityFS-StandIn");
                    writer.Write(targetPlatform.ToString());
                    writer.Write(files.Count);
                    foreach (var file in files)
                    {
                        writer.Write(file.Key);
                        writer.Write((long)file.Value.Length);
                        writer.Write(file.Value);
                    }
                }
                File.WriteAllText(Path.Combine(outputPath, bundle + ".manifest"),
                    "ManifestFileVersion: 0\nAssets:\n" + string.Concat(assets.Select(a => "- " + a + "\n")));
                manifest.Append("    Info_" + names.Count + ":\n      Name: " + bundle + "\n");
                names.Add(bundle);
            }
            string folderName = Path.GetFileName(outputPath.TrimEnd('/', '\\'));
            File.WriteAllText(Path.Combine(outputPath, folderName), string.Join("\n", names));
            File.WriteAllText(Path.Combine(outputPath, folderName + ".manifest"), manifest.ToString());
            Console.WriteLine("Built asset bundles: " + string.Join(", ", names) + " (" + targetPlatform + ")");
            return new AssetBundleManifest(names.ToArray());
        }
    }

    public sealed class PrefabUtility
    {
        /// <summary>Scene objects that are instances of a prefab or model asset ("prefab" in the scene description).</summary>
        internal static readonly ConditionalWeakTable<GameObject, string> s_Sources = new ConditionalWeakTable<GameObject, string>();

        private static readonly string[] s_ModelExtensions = { ".fbx", ".obj", ".dae", ".blend", ".3ds", ".max" };

        public static bool IsAnyPrefabInstanceRoot(GameObject instance)
        {
            return instance != null && s_Sources.TryGetValue(instance, out _);
        }

        public static bool IsPartOfModelPrefab(Object componentOrGameObject)
        {
            GameObject go = componentOrGameObject as GameObject ?? (componentOrGameObject as Component)?.gameObject;
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (s_Sources.TryGetValue(t.gameObject, out string source) && s_ModelExtensions.Contains(Path.GetExtension(source).ToLowerInvariant()))
                    return true;
            return false;
        }

        /// <summary>
        /// The action argument is ignored and no undo step is recorded; Unity records one for
        /// InteractionMode.UserAction.
        /// </summary>
        public static void ApplyPrefabInstance(GameObject instanceRoot, InteractionMode action)
        {
            if (instanceRoot != null && s_Sources.TryGetValue(instanceRoot, out string source) && source.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
                Write(instanceRoot, source);
        }

        /// <summary>
        /// Returns the scene instance that was passed in, whereas Unity returns the root of the
        /// newly saved prefab asset.
        /// </summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath)
        {
            if (instanceRoot == null)
                return null;
            if (!assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogError("Can't save prefab: the path must end in .prefab: " + assetPath);
                return null;
            }
            Write(instanceRoot, assetPath);
            return instanceRoot;
        }

        private static void Write(GameObject root, string assetPath)
        {
            string path = AssetDatabase.Normalize(assetPath);
            if (path == null)
            {
                Debug.LogError("Can't save prefab outside the project: " + assetPath);
                return;
            }
            string full = AssetDatabase.ToFull(path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, SceneFile.Save(new[] { root }));
        }
    }
}

namespace UnityEditor.SceneManagement
{
    public sealed class EditorSceneManager
    {
        public static bool SaveScene(UnityEngine.SceneManagement.Scene scene, string dstScenePath, bool saveAsCopy)
        {
            string path = AssetDatabase.Normalize(string.IsNullOrEmpty(dstScenePath) ? scene.path : dstScenePath);
            if (path == null)
            {
                Debug.LogError("Can't save the scene outside the project: " + dstScenePath);
                return false;
            }
            string full = AssetDatabase.ToFull(path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, SceneFile.Save(Engine.RootGameObjects));
            if (!saveAsCopy)
                Scenes.ActiveScenePath = path;
            return true;
        }
    }
}

namespace UnityEditor.Animations
{
    /// <summary>
    /// Empty here, while Unity's controller carries layers, parameters and state machines.
    /// </summary>
    public sealed class AnimatorController : RuntimeAnimatorController
    {
    }
}
