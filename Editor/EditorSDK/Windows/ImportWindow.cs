/*
 * Collects files dragged in from outside the project, tags each with a bundle type, lists them and
 * copies them into a folder under Assets. While an external drag is in progress and the pointer is
 * over the window, four ImportView drop targets are drawn, one per bundle type. A drop raises
 * OnDroppedFiles, and LoadFiles turns the dragged paths into ImportItem entries, expanding folders
 * recursively. With no drag in progress, the window shows the queued items with per-row delete
 * buttons and an import button. ImportFiles creates any relative subfolders, copies each file
 * under a non-clashing name, refreshes the AssetDatabase, clears the queue and pings the target
 * folder.
 */
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class ImportWindow : Window
    {
        /// <summary>
        /// Static, so the list outlives the window instance. OnDestroy and ImportFiles clear it.
        /// </summary>
        public static List<ImportItem> ImportItems;

        /// <summary>
        /// Full paths added in step with ImportItems. The list is used to reject duplicates, and
        /// rows are removed from both at the same index.
        /// </summary>
        private List<string> _files = null;
        private Texture2D _notificationBG = null;
        private GUIStyle _notificationMsgStyle = null;
        private GUIStyle _deleteBtnStyle = null;

        private ImportView _avatarImportView;
        private ImportView _buildingItemImportView;
        private ImportView _inventoryObjectImportView;
        private ImportView _dorranixWorldImportView;
        /// <summary>
        /// Updated on each Repaint from whether the mouse is inside the main rect. It decides
        /// whether the drop targets or the "Drop files here!" hint is drawn.
        /// </summary>
        private bool _isMouseEnterToMainView = false;
        /// <summary>
        /// Set through the views' OnMouseOver event. Used to tell when a drag ends outside every
        /// drop target.
        /// </summary>
        private bool _isMouseOverAnyImportView = false;
        private Vector2 _scrollViewPos = Vector2.zero;

        /// <summary>
        /// Returns null rather than an empty list when nothing is being dragged. Each access builds
        /// a new list from DragAndDrop.paths.
        /// </summary>
        public List<string> GetDraggedFiles
        {
            get
            {
                if (DragAndDrop.paths == null || DragAndDrop.paths.Length == 0)
                {
                    return null;
                }

                return DragAndDrop.paths.ToList();
            }
        }

        public bool IsDraggedFilesEmpty
        {
            get { return GetDraggedFiles == null || GetDraggedFiles.Count <= 0; }
        }

        public bool IsCanAddFiles
        {
            get
            {
                if (IsDraggedFilesEmpty) return false;
                // Only the first path is tested. A path starting with "Assets" is a project asset
                // being dragged inside Unity, so "/home/u/a.fbx" can be added and
                // "Assets/Models/a.fbx" cannot.
                return !GetDraggedFiles[0].StartsWith("Assets");
            }
        }

        #region Standart Methods
        public override void OnEnable()
        {
            base.OnEnable();
            // Loaded from editor resources. The normal and hover backgrounds are shared by all
            // four views.
            _notificationBG = (Texture2D)EditorGUIUtility.Load("ImportWindow/NotificationRectangleBG.png");
            Texture2D normalViewBG = (Texture2D)EditorGUIUtility.Load("ImportWindow/NormalViewBG.png");
            Texture2D hoverViewBG = (Texture2D)EditorGUIUtility.Load("ImportWindow/HoverViewBG.png");

            _avatarImportView = new ImportView(BundleObjectType.AVATAR, normalViewBG, hoverViewBG);
            _buildingItemImportView = new ImportView(BundleObjectType.BUILDING_ITEM, normalViewBG, hoverViewBG);
            _inventoryObjectImportView = new ImportView(BundleObjectType.INVENTORY_OBJECT, normalViewBG, hoverViewBG);
            _dorranixWorldImportView = new ImportView(BundleObjectType.DORRANIX_WORLD, normalViewBG, hoverViewBG);

            // All four views feed the same handlers, and each passes its own bundle type.
            _avatarImportView.OnDroppedFiles += DroppedFiles;
            _buildingItemImportView.OnDroppedFiles += DroppedFiles;
            _inventoryObjectImportView.OnDroppedFiles += DroppedFiles;
            _dorranixWorldImportView.OnDroppedFiles += DroppedFiles;

            _avatarImportView.OnMouseOver += ImportViewMouseOver;
            _buildingItemImportView.OnMouseOver += ImportViewMouseOver;
            _inventoryObjectImportView.OnMouseOver += ImportViewMouseOver;
            _dorranixWorldImportView.OnMouseOver += ImportViewMouseOver;

            _isMouseEnterToMainView = false;
            _isMouseOverAnyImportView = false;

            // Marks the window as open on WindowGenerator. OnDestroy resets the flag.
            WindowGenerator.IsOpenImportWindow = true;
        }

        private void ImportViewMouseOver(bool isOver)
        {
            _isMouseOverAnyImportView = isOver;
        }

        private void DroppedFiles(BundleObjectType bundleType)
        {
            LoadFiles(bundleType);
        }

        private void LoadFiles(BundleObjectType bundleType)
        {
            // The drag is checked again, so a drop without external paths adds nothing.
            if (!IsCanAddFiles) return;

            if (ImportItems == null) ImportItems = new List<ImportItem>();

            if (_files == null) _files = new List<string>();

            // A top-level path already queued logs a warning. A file is added without a root. A
            // directory is walked recursively and each of its files is added with the dropped
            // folder as root, silently skipping paths already queued.
            foreach (string file in GetDraggedFiles)
            {
                if (!_files.Contains(file))
                {
                    if (IsFile(file))
                    {
                        _files.Add(file);
                        ImportItems.Add(new ImportItem(file, bundleType));
                    }
                    else
                    {
                        // For example, dropping "/data/Pack" that contains "/data/Pack/Tex/a.png"
                        // queues a.png with root "/data/Pack", so its RelativePath becomes
                        // "Pack/Tex".
                        DirectoryInfo dirInfo = new DirectoryInfo(file);
                        FileInfo[] fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories);
                        foreach (FileInfo fi in fileInfos)
                        {
                            if (_files.Contains(fi.FullName)) continue;
                            _files.Add(fi.FullName);
                            ImportItems.Add(new ImportItem(fi.FullName, bundleType, file));
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Unable to add the same file.");
                }
            }
        }

        private bool IsFile(string path)
        {
            // A path that does not exist makes File.GetAttributes throw.
            FileAttributes attr = File.GetAttributes(path);

            // Tests the Directory bit in the attribute flags. Any path without it counts as a
            // file.
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                return false;
            return true;
        }

        /// <summary>
        /// Clearing the static list and the open flag lets the next window start empty.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (ImportItems != null) ImportItems.Clear();
            if (_files != null) _files.Clear();
            WindowGenerator.IsOpenImportWindow = false;
        }

        /// <summary>
        /// Called at the start of every OnGUI, so these styles are rebuilt on each pass.
        /// </summary>
        private void LoadStyles()
        {
            _notificationMsgStyle = new GUIStyle("label");
            _notificationMsgStyle.fontSize = 20;
            _notificationMsgStyle.alignment = TextAnchor.MiddleCenter;

            _deleteBtnStyle = new GUIStyle("button");
        }

        #endregion

        public override void OnGUI()
        {
            LoadStyles();
            // mainRect is read after the layout ends, to track hover and drag exit.
            Rect mainRect = EditorGUILayout.BeginVertical("Box", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
            // Three modes: an external drag shows the drop targets (when the mouse is inside) or
            // the hint. With no drag, the window shows the queued table if there are items, and
            // the hint otherwise.
            if (IsCanAddFiles)
            {
                EditorGUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                if (_isMouseEnterToMainView)
                {
                    EditorGUILayout.BeginVertical();
                    EditorGUILayout.BeginHorizontal();
                    _avatarImportView.DrawImportView();
                    GUILayout.Space(20);
                    _buildingItemImportView.DrawImportView();
                    EditorGUILayout.EndHorizontal();
                    GUILayout.Space(20);
                    EditorGUILayout.BeginHorizontal();
                    _inventoryObjectImportView.DrawImportView();
                    GUILayout.Space(20);
                    _dorranixWorldImportView.DrawImportView();
                    EditorGUILayout.EndHorizontal();
                    EditorGUILayout.EndVertical();
                }
                else
                {
                    // A fixed 256×128 box. The background is scaled to fit inside it, with the
                    // hint centred over it.
                    Rect importRect = EditorGUILayout.BeginHorizontal(GUILayout.Width(256), GUILayout.Height(128));
                    GUI.DrawTexture(importRect, _notificationBG, ScaleMode.ScaleToFit);
                    GUIHelper.CenterLabel("Drop files here!", _notificationMsgStyle);
                    EditorGUILayout.EndHorizontal();
                }

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndVertical();
            }
            else
            {
                if (ImportItems != null && ImportItems.Count > 0)
                {
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.Space(4);
                    EditorGUILayout.BeginVertical("Box");
                    GUILayout.Label("Name", GUILayout.Width(200));
                    EditorGUILayout.EndVertical();

                    EditorGUILayout.BeginVertical("Box");
                    GUILayout.Label("Size", GUILayout.Width(80));
                    EditorGUILayout.EndVertical();

                    EditorGUILayout.BeginVertical("Box");
                    GUILayout.Label("Type");
                    EditorGUILayout.EndVertical();
                    EditorGUILayout.EndHorizontal();

                    _scrollViewPos = EditorGUILayout.BeginScrollView(_scrollViewPos, GUILayout.ExpandHeight(true));
                    // At most one row is removed per pass, and the loop then breaks, so later
                    // indices are not read after the shift. Removing index i from _files relies on
                    // both lists being appended together in LoadFiles.
                    for (int i = 0; i < ImportItems.Count; i++)
                    {
                        ImportItem file = DrawFileItem(ImportItems[i]);
                        if (file == null)
                        {
                            ImportItems.RemoveAt(i);
                            _files.RemoveAt(i);
                            break;
                        }
                        // Writes back the returned item, which is the same reference when the row
                        // was not deleted.
                        ImportItems[i] = file;
                    }
                    EditorGUILayout.EndScrollView();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Import all files", GUILayout.Width(150)))
                    {
                        ImportFiles();
                    }
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                }
                else
                {
                    EditorGUILayout.BeginVertical();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    Rect importRect = EditorGUILayout.BeginHorizontal(GUILayout.Width(256), GUILayout.Height(128));
                    GUI.DrawTexture(importRect, _notificationBG, ScaleMode.ScaleToFit);
                    GUIHelper.CenterLabel("Drop files here!", _notificationMsgStyle);
                    EditorGUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndVertical();
                }
            }
            EditorGUILayout.EndVertical();

            // Only Repaint events update the hover flag, so it reflects the last painted frame.
            // Other event types leave it unchanged.
            if (Event.current.type == EventType.Repaint && mainRect.Contains(Event.current.mousePosition))
            {
                _isMouseEnterToMainView = true;
            }
            else if (Event.current.type == EventType.Repaint)
            {
                _isMouseEnterToMainView = false;
            }

            // A drag that ends inside the window but over no drop target only logs a message.
            // Nothing is queued.
            if (Event.current.type == EventType.DragExited && mainRect.Contains(Event.current.mousePosition) && !_isMouseOverAnyImportView)
            {
                Debug.Log("Please drom files inside import view");
            }
        }

        /// <summary>
        /// Returns null when the row's delete button is pressed, after closing the groups it opened
        /// so the layout stays balanced. Otherwise it returns the same item.
        /// </summary>
        private ImportItem DrawFileItem(ImportItem file)
        {
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical("Box");
            GUILayout.Label(new GUIContent($"{file.Name}", $"{file.FullName}"), GUILayout.Width(200));
            EditorGUILayout.EndVertical();
            EditorGUILayout.BeginVertical("Box");
            // Shows a formatted size, with the exact byte count as a tooltip.
            GUILayout.Label(new GUIContent($"{SizeConverter.FormatSize(file.Length)}", $"{file.Length} Bytes"), GUILayout.Width(80));
            EditorGUILayout.EndVertical();
            EditorGUILayout.BeginVertical("Box");
            GUILayout.Label($"{file.BundleType.ToAlias()}");
            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical("Box");
            if (GUILayout.Button(new GUIContent("x", "Delete"), _deleteBtnStyle, GUILayout.Width(16), GUILayout.Height(14)))
            {
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();
                return null;
            }
            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();
            return file;
        }

        private void ImportFiles()
        {
            // The panel opens at the project's Assets folder with "Models" as the suggested folder
            // name. Cancelling returns an empty string.
            string folder = EditorUtility.OpenFolderPanel("Select folder to import.", Application.dataPath, "Models");

            if (string.IsNullOrEmpty(folder))
            {
                Debug.LogWarning("Unable to import files into this folder.");
                return;
            }

            // Appending "/" to both sides stops a sibling such as "/p/AssetsOld" from matching
            // "/p/Assets". Assets itself and any folder inside it pass.
            if (!(folder + "/").StartsWith(Application.dataPath + "/"))
            {
                Debug.LogWarning("Unable to import files to the folder behind the project.");
                return;
            }

            // All subfolders are created before any copy, so every destination directory exists.
            // CreateDirectory also creates missing parent folders.
            foreach (ImportItem file in ImportItems)
            {
                if (file.IsHaveRelativePath)
                {
                    string folderPath = $"{folder}/{file.RelativePath}";
                    if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
                }
            }

            foreach (ImportItem file in ImportItems)
            {
                // GetDestFileName picks a free name and records AssetPath. File.Copy here does not
                // overwrite.
                File.Copy(file.FullName, file.GetDestFileName(folder));
            }

            // Makes Unity import the copied files.
            AssetDatabase.Refresh();

            _files.Clear();
            ImportItems.Clear();

            CloseWindow();
            EditorUtility.FocusProjectWindow();
            // Turns the absolute folder into a project path, for example "/p/Assets/Models" into
            // "Assets/Models", and highlights it in the Project window.
            EditorGUIUtility.PingObject(AssetDatabase.LoadMainAssetAtPath($"Assets{folder.Replace(Application.dataPath, "")}"));
        }
    }

    /// <summary>
    /// One file queued for import: its FileInfo, its bundle type, the root of the dropped folder it
    /// came from (if any), and the destination AssetPath filled in by GetDestFileName.
    /// </summary>
    public class ImportItem
    {
        public FileInfo FI;
        public BundleObjectType BundleType;
        public DirectoryInfo RootDir;
        public string AssetPath;

        public ImportItem(string file, BundleObjectType bundleType)
        {
            FI = new FileInfo(file);
            BundleType = bundleType;
            RootDir = null;
        }
        /// <summary>
        /// Chains to the two-argument constructor, then records the dropped folder as root.
        /// </summary>
        public ImportItem(string file, BundleObjectType bundleType, string rootDir) : this(file, bundleType)
        {
            RootDir = new DirectoryInfo(rootDir);
        }

        public string RootDirName
        {
            get
            {
                if (RootDir == null) return string.Empty;
                return RootDir.Name;
            }
        }

        /// <summary>
        /// The file's folder path, starting from the root folder's own name. It is empty for files
        /// dropped on their own.
        /// </summary>
        public string RelativePath
        {
            get
            {
                if (RootDir == null || FI == null) return string.Empty;
                // A plain text replace of the root's full path with its name. With root
                // "/data/Pack" and folder "/data/Pack/Tex", the result is "Pack/Tex".
                return FI.Directory.FullName.Replace(RootDir.FullName, RootDirName);
            }
        }

        public bool IsHaveRelativePath
        {
            get
            {
                return !string.IsNullOrEmpty(RelativePath);
            }
        }

        /// <summary>
        /// Each accessor below returns an empty string (or 0 for Length) when FI is null.
        /// </summary>
        public string NameWithoutExtension
        {
            get
            {
                if (FI == null) return string.Empty;
                return Path.GetFileNameWithoutExtension(Name);
            }
        }

        public string Name
        {
            get
            {
                if (FI == null) return string.Empty;
                return FI.Name;
            }
        }

        public string FullName
        {
            get
            {
                if (FI == null) return string.Empty;
                return FI.FullName;
            }
        }

        public string Extension
        {
            get
            {
                if (FI == null) return string.Empty;
                return FI.Extension;
            }
        }

        public long Length
        {
            get
            {
                if (FI == null) return 0;
                return FI.Length;
            }
        }

        /// <summary>
        /// Builds dir/RelativePath/Name. If that file exists, it tries " 1" to " 999" before the
        /// extension, so "a.png" becomes "a 1.png", then "a 2.png", stopping at the first free
        /// name.
        /// </summary>
        public string GetDestFileName(string dir)
        {
            string result = $"{dir}/{(IsHaveRelativePath ? RelativePath + "/" : "")}{Name}";
            if (File.Exists(result))
            {
                for (int i = 1; i < 1000; i++)
                {
                    result = $"{dir}/{(IsHaveRelativePath ? RelativePath + "/" : "")}{NameWithoutExtension}" +
                        $" {i}{Extension}";
                    if (!File.Exists(result))
                    {
                        break;
                    }
                }
            }

            // Stores the project-relative form, replacing the Assets folder's absolute path with
            // "Assets".
            AssetPath = result.Replace(Application.dataPath, "Assets");
            return result;
        }

        /// <summary>
        /// A multi-line dump of the item's path fields.
        /// </summary>
        public override string ToString()
        {
            return $"Name : {Name}\n" +
                $"Extension : {Extension}\n" +
                $"Without Extension : {NameWithoutExtension}\n" +
                $"Asset Path : {AssetPath}\n" +
                $"Root Dir : {RootDir}\n" +
                $"Root Dir Name : {RootDirName}\n" +
                $"File Dir : {FI.Directory}\n" +
                $"Relative Path : {RelativePath}";
        }
    }
}
