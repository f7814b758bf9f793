// Stand-in for Unity's UnityEditor.AssetDatabase (the Unity Editor is not available here).
// The asset database is the folder Application.dataPath. Unity keeps its import state in Library/;
// the stand-in keeps the last-imported time of each file in Library/StandInImports.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEditor.StandIn;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public sealed class AssetDatabase
    {
        private static readonly ConditionalWeakTable<Object, string> s_Paths = new ConditionalWeakTable<Object, string>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        #region Paths

        internal static string ProjectFolder
        {
            get { return Path.GetDirectoryName(Engine.dataPath.TrimEnd('/', '\\')); }
        }

        /// <summary>"Assets/x/y.png" (or with backslashes, or a full path inside the project) → "Assets/x/y.png"; null outside the project.</summary>
        internal static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            path = path.Replace('\\', '/');
            if (Path.IsPathRooted(path))
            {
                string project = ProjectFolder.Replace('\\', '/').TrimEnd('/') + "/";
                string full = Path.GetFullPath(path).Replace('\\', '/');
                if (!full.StartsWith(project, StringComparison.Ordinal))
                    return null;
                path = full.Substring(project.Length);
            }
            path = path.TrimEnd('/');
            if (path != "Assets" && !path.StartsWith("Assets/", StringComparison.Ordinal))
                return null;
            return path;
        }

        internal static string ToFull(string assetPath)
        {
            return Path.Combine(ProjectFolder, assetPath.Replace('\\', '/'));
        }

        internal static void Remember(Object asset, string assetPath)
        {
            if (ReferenceEquals(asset, null))
                return;
            s_Paths.Remove(asset);
            s_Paths.Add(asset, assetPath);
            Engine.MarkAsset(asset);
        }

        #endregion

        public static string GetAssetPath(Object assetObject)
        {
            if (ReferenceEquals(assetObject, null))
                return "";
            if (s_Paths.TryGetValue(assetObject, out string path))
                return path;
            GameObject go = assetObject as GameObject ?? (assetObject as Component)?.gameObject;
            if (!ReferenceEquals(go, null) && Engine.IsAsset(go))
            {
                Transform root = go.transform;
                while (root.parent != null)
                    root = root.parent;
                if (s_Paths.TryGetValue(root.gameObject, out path))
                    return path;
            }
            return "";
        }

        public static Object LoadMainAssetAtPath(string assetPath)
        {
            string path = Normalize(assetPath);
            if (path == null)
                return null;
            return LoadFile(path);
        }

        /// <summary>Loads (once) the asset at an "Assets/..." path: folder, png/jpg, font, prefab/scene description, else a plain object.</summary>
        internal static Object LoadFile(string path)
        {
            if (s_Loaded.TryGetValue(path, out Object cached) && cached != null)
                return cached;
            string full = ToFull(path);
            Object asset;
            string name = Path.GetFileNameWithoutExtension(full);
            string ext = Path.GetExtension(full).ToLowerInvariant();
            if (Directory.Exists(full))
                asset = new Object { name = Path.GetFileName(full) };
            else if (!File.Exists(full))
                return null;
            else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(full));
                texture.name = name;
                asset = texture;
            }
            else if (ext == ".ttf" || ext == ".otf")
                asset = new Font(name);
            else if (ext == ".prefab")
            {
                asset = SceneFile.LoadPrefab(full);
                if (asset == null)
                    return null;
            }
            else
                asset = new Object { name = name };
            Remember(asset, path);
            s_Loaded[path] = asset;
            return asset;
        }

        public static string[] GetDependencies(string pathName, bool recursive)
        {
            var result = new List<string>();
            AddDependencies(Normalize(pathName) ?? pathName, recursive, result);
            return result.ToArray();
        }

        /// <summary>
        /// Only .prefab and .unity files are read for references here, so any other asset lists
        /// just itself. Unity also follows references held by other asset types, such as the
        /// textures a material uses.
        /// </summary>
        private static void AddDependencies(string path, bool recursive, List<string> result)
        {
            if (path == null || result.Contains(path))
                return;
            result.Add(path);
            string full = ToFull(path);
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if ((ext != ".prefab" && ext != ".unity") || !File.Exists(full))
                return;
            foreach (string dep in SceneFile.ReferencedFiles(File.ReadAllText(full)))
            {
                string depPath = Normalize(dep.StartsWith("Assets") ? dep : "Assets/" + dep);
                if (depPath == null || !File.Exists(ToFull(depPath)))
                    continue;
                if (recursive)
                    AddDependencies(depPath, true, result);
                else if (!result.Contains(depPath))
                    result.Add(depPath);
            }
        }

        #region Refresh

        private static string StatePath
        {
            get { return Path.Combine(ProjectFolder, "Library", "StandInImports.json"); }
        }

        public static void Refresh()
        {
            string assets = Engine.dataPath;
            if (!Directory.Exists(assets))
                return;
            Dictionary<string, long> state = File.Exists(StatePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, long>>(File.ReadAllText(StatePath)) ?? new Dictionary<string, long>()
                : new Dictionary<string, long>();
            var seen = new HashSet<string>();
            foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(file);
                if (name.EndsWith(".meta") || name.StartsWith(".") || name.EndsWith("~") || file.Replace('\\', '/').Contains("/."))
                    continue;
                string path = Normalize(file);
                if (path == null)
                    continue;
                seen.Add(path);
                long ticks = File.GetLastWriteTimeUtc(file).Ticks;
                if (state.TryGetValue(path, out long known) && known == ticks)
                    continue;
                state[path] = ticks;
                s_Loaded.Remove(path);
                Import(path);
            }
            foreach (string gone in state.Keys.Where(k => !seen.Contains(k)).ToList())
            {
                state.Remove(gone);
                s_Loaded.Remove(gone);
                AssetImporter.Forget(gone);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
            File.WriteAllText(StatePath, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        /// <summary>Runs every AssetPostprocessor's OnPreprocessAsset for the asset, then writes its .meta if it has none.</summary>
        internal static void Import(string path)
        {
            AssetImporter importer = AssetImporter.GetAtPath(path);
            if (importer == null)
                return;
            // Only OnPreprocessAsset is called here. Unity also sends the type-specific preprocess
            // and postprocess messages, such as OnPreprocessTexture and OnPostprocessAllAssets,
            // and none of those run in this stub.
            foreach (Type type in PostprocessorTypes())
            {
                var postprocessor = (AssetPostprocessor)Activator.CreateInstance(type, true);
                postprocessor.m_Importer = importer;
                MethodInfo m = type.GetMethod("OnPreprocessAsset", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null)
                    continue;
                try
                {
                    m.Invoke(postprocessor, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (importer.importSettingsMissing)
                importer.WriteMeta();
        }

        private static List<Type> s_PostprocessorTypes;

        private static List<Type> PostprocessorTypes()
        {
            if (s_PostprocessorTypes == null)
                s_PostprocessorTypes = EditorHost.AllTypes().Where(t => t.IsSubclassOf(typeof(AssetPostprocessor)) && !t.IsAbstract).ToList();
            return s_PostprocessorTypes;
        }

        internal static void ResetTypes()
        {
            s_PostprocessorTypes = null;
        }

        #endregion

        /// <summary>
        /// The interactive flag is ignored and nothing is asked, whereas Unity shows its import
        /// dialog when the flag is true. A package file is read as a zip archive here, while Unity
        /// expects a .unitypackage, which is a gzip-compressed tar.
        /// </summary>
        public static void ImportPackage(string packagePath, bool interactive)
        {
            Console.WriteLine("ImportPackage: " + packagePath);
            string project = ProjectFolder;
            if (Directory.Exists(packagePath))
            {
                foreach (string file in Directory.GetFiles(packagePath, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(project, file.Substring(packagePath.TrimEnd('/', '\\').Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }
            else if (File.Exists(packagePath))
            {
                using (var zip = new ZipArchive(File.OpenRead(packagePath), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string target = Path.GetFullPath(Path.Combine(project, entry.FullName));
                        if (!target.StartsWith(Path.GetFullPath(project), StringComparison.Ordinal))
                            continue;
                        if (entry.FullName.EndsWith("/"))
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (Stream input = entry.Open())
                        using (Stream output = File.Create(target))
                            input.CopyTo(output);
                    }
                }
            }
            else
            {
                Debug.LogError("Couldn't import package: " + packagePath);
                return;
            }
            Refresh();
        }
    }

    public class AssetPostprocessor
    {
        internal AssetImporter m_Importer;

        public AssetImporter assetImporter
        {
            get { return m_Importer; }
        }

        public string assetPath
        {
            get { return m_Importer?.assetPath; }
        }
    }
}
