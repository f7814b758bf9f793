// Stand-in for Unity's UnityEditor.AssetImporter and ModelImporter (the Unity Editor is not available here).
// Import settings live in the asset's .meta file, as in Unity; the stand-in writes its .meta files as JSON
// and leaves .meta files it cannot read (Unity's own YAML) untouched.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEditor
{
    public enum ModelImporterAnimationType
    {
        None = 0,
        Legacy = 1,
        Generic = 2,
        Human = 3
    }

    public class AssetImporter : UnityEngine.Object
    {
        private static readonly Dictionary<string, AssetImporter> s_Importers = new Dictionary<string, AssetImporter>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] s_ModelExtensions = { ".fbx", ".obj", ".dae", ".blend", ".3ds", ".max" };

        private bool m_ForeignMeta;

        public string assetPath { get; private set; }

        public bool importSettingsMissing
        {
            get { return !File.Exists(MetaPath); }
        }

        private string MetaPath
        {
            get { return AssetDatabase.ToFull(assetPath) + ".meta"; }
        }

        // Takes a path relative to the project folder ("Assets/..."), as Unity does; a full path gives null.
        public static AssetImporter GetAtPath(string path)
        {
            string assetPath = Path.IsPathRooted(path ?? "") ? null : AssetDatabase.Normalize(path);
            if (assetPath == null)
                return null;
            string full = AssetDatabase.ToFull(assetPath);
            if (!File.Exists(full) && !Directory.Exists(full))
                return null;
            if (s_Importers.TryGetValue(assetPath, out AssetImporter importer) && importer != null)
                return importer;
            bool model = Array.IndexOf(s_ModelExtensions, Path.GetExtension(assetPath).ToLowerInvariant()) >= 0;
            importer = model ? new ModelImporter() : new AssetImporter();
            importer.assetPath = assetPath;
            importer.name = Path.GetFileNameWithoutExtension(assetPath);
            Engine.MarkAsset(importer);
            importer.ReadMeta();
            s_Importers[assetPath] = importer;
            return importer;
        }

        internal static void Forget(string assetPath)
        {
            s_Importers.Remove(assetPath);
        }

        public void SaveAndReimport()
        {
            WriteMeta();
            AssetDatabase.Import(assetPath);
        }

        private void ReadMeta()
        {
            if (!File.Exists(MetaPath))
                return;
            try
            {
                JObject meta = JObject.Parse(File.ReadAllText(MetaPath));
                ReadSettings(meta);
            }
            catch (JsonException)
            {
                m_ForeignMeta = true;
            }
        }

        internal void WriteMeta()
        {
            // When the .meta file was not JSON, SaveAndReimport keeps none of the changed settings
            // here, while Unity writes them to the asset's .meta file.
            if (m_ForeignMeta)
                return;
            var meta = new JObject { ["guid"] = Guid.NewGuid().ToString("N"), ["importer"] = GetType().Name };
            if (File.Exists(MetaPath))
            {
                try
                {
                    meta["guid"] = JObject.Parse(File.ReadAllText(MetaPath))["guid"] ?? meta["guid"];
                }
                catch (JsonException)
                {
                }
            }
            WriteSettings(meta);
            File.WriteAllText(MetaPath, meta.ToString(Formatting.Indented));
        }

        internal virtual void ReadSettings(JObject meta)
        {
        }

        internal virtual void WriteSettings(JObject meta)
        {
        }
    }

    public class ModelImporter : AssetImporter
    {
        public ModelImporterAnimationType animationType { get; set; } = ModelImporterAnimationType.Generic;

        public bool importAnimation { get; set; } = true;

        public bool isReadable { get; set; }

        internal override void ReadSettings(JObject meta)
        {
            if (meta["animationType"] != null && Enum.TryParse((string)meta["animationType"], out ModelImporterAnimationType type))
                animationType = type;
            importAnimation = (bool?)meta["importAnimation"] ?? importAnimation;
            isReadable = (bool?)meta["isReadable"] ?? isReadable;
        }

        internal override void WriteSettings(JObject meta)
        {
            meta["animationType"] = animationType.ToString();
            meta["importAnimation"] = importAnimation;
            meta["isReadable"] = isReadable;
        }
    }
}
