/*
 * Covers the import window and the model import postprocessor in the hosted editor. The
 * constructor writes the window's background images into a temporary project and sample files into
 * a Downloads folder beside it, then points Engine.dataPath at the project's Assets. Drag sets
 * DragAndDrop.paths and runs one editor update, which opens the window. DropOn then draws three
 * passes to enter the window, hover a view and drop. Checks read drawn text, the static
 * ImportWindow.ImportItems list, log counts and the files copied into the project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;
using UnityEditor.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    // The Import window (files dragged in from outside the project) and the model import postprocessor.
    [Collection("Backend")]
    public class ImportTests : IDisposable
    {
        private readonly string _root = Path.GetTempPath() + "h1-import-" + Guid.NewGuid().ToString("N");
        private readonly string _dataPath = Engine.dataPath;
        private readonly List<string> _log = new List<string>();

        public ImportTests()
        {
            // The host folder is fixed and lies outside _root, so Dispose never deletes it. It is
            // started only when no host is running yet.
            if (EditorHost.ProjectFolder == null)
                EditorHost.Start(Path.GetTempPath() + "h1-import-host", typeof(ImportWindow).Assembly);
            // The Assets folder itself is created by the first Write below, not here.
            Engine.dataPath = _assets;
            // The Import window's backgrounds, as the SDK package brings them.
            foreach (string bg in new[] { "NormalViewBG.png", "HoverViewBG.png" })
                Write("Project/Assets/Editor Default Resources/ImportWindow/" + bg, "png");
            // The chair's text is 11 characters long, which is where the "11.0 Byte" size in the
            // first import case comes from.
            foreach (string file in new[] { "Chair.fbx", "Table.obj", "Pack/a.png", "Pack/Sub/b.fbx" })
                Write("Downloads/" + file, file == "Chair.fbx" ? "chair model" : "x");
            DataController.ClearRegistryKey();
            Engine.LogWritten += OnLog;
        }

        public void Dispose()
        {
            Engine.LogWritten -= OnLog;
            // DragAndDrop.paths is static, so it is emptied to keep the next case's editor update
            // from reopening the window.
            DragAndDrop.paths = new string[0];
            foreach (var window in Engine.AllObjects.OfType<ImportWindow>().ToList())
                window.Close();
            DataController.ClearRegistryKey();
            Engine.dataPath = _dataPath;
            Directory.Delete(_root, true);
        }

        private string _assets => _root + "/Project/Assets";

        private string Out(string name) => _root + "/Downloads/" + name;

        private void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_root + "/" + path));
            // The "png" marker writes a real 2×2 PNG, so the window can load its backgrounds. Any
            // other text is written as-is.
            if (text == "png") File.WriteAllBytes(_root + "/" + path, new Texture2D(2, 2).EncodeToPNG());
            else File.WriteAllText(_root + "/" + path, text);
        }

        private void OnLog(string line) { lock (_log) _log.Add(line); }

        /// <summary>
        /// Returns a count, so a case can assert a message appeared exactly once.
        /// </summary>
        private int Logged(string text) { lock (_log) return _log.Count(l => l.Contains(text)); }

        // One OnGUI of the window; hoverY puts the mouse of the Repaint pass over the window (the drag hovering it).
        private static List<GuiLine> Draw(ImportWindow window, GuiAction action = null, float hoverY = -1) =>
            Gui.Draw("Import Window", 600, () =>
            {
                // Only the Repaint pass gets the mouse position. x = 300 is the middle of the
                // 600-wide window.
                if (hoverY >= 0 && Event.current.type == EventType.Repaint)
                    Event.current.mousePosition = new Vector2(300, hoverY);
                window.OnGUI();
            }, action);

        private static List<string> Texts(ImportWindow window) => Draw(window).Select(l => l.Text).Where(t => t != "").ToList();

        private static void Click(ImportWindow window, string text) => Draw(window, new GuiAction { Verb = "click", Target = text });

        // Drags files in from outside: the editor opens the Import window; then they are dropped on a view.
        private static ImportWindow Drag(params string[] paths)
        {
            DragAndDrop.paths = paths;
            // One editor update notices the pending drag and opens the window. Single throws if no
            // window, or more than one, is open.
            WindowGenerator.EditorUpdate();
            return Engine.AllObjects.OfType<ImportWindow>().Single();
        }

        private static void DropOn(ImportWindow window, string view)
        {
            Draw(window, null, 10);     // the drag enters the window: the four views appear
            Draw(window, null, 10);     // ... and passes over the first one
            Draw(window, new GuiAction { Verb = "drop", Target = view });
            // Cleared after the drop, so later editor updates do not treat it as a new drag.
            DragAndDrop.paths = new string[0];
        }

        [Fact]
        public void Drop_ListsEachFileWithSizeAndType_AndXRemovesOne()
        {
            var window = Drag(Out("Chair.fbx"), Out("Table.obj"));
            DropOn(window, "Building");

            var screen = Texts(window);
            int row = screen.IndexOf("Chair.fbx");
            // The four texts after the name form one row: name, size, the view's item type and the
            // numbered remove button.
            Assert.Equal(new[] { "Chair.fbx", "11.0 Byte", "Building item", "[1] x" }, screen.Skip(row).Take(4));
            Assert.Contains("Table.obj", screen);
            Assert.Contains("[3] Import all files", screen);

            // Clicking the first "x" removes the chair's row and leaves only the table in the
            // static list.
            Click(window, "x");

            Assert.Equal(new[] { "Table.obj" }, ImportWindow.ImportItems.Select(i => i.Name));
            Assert.DoesNotContain("Chair.fbx", Texts(window));
        }

        [Fact]
        public void Drop_RefusesTheSameFileTwice_AndADropOutsideTheViews()
        {
            var window = Drag(Out("Table.obj"));
            Draw(window);
            // Dropping on the label outside the four views is refused with a single log line.
            Draw(window, new GuiAction { Verb = "drop", Target = "Drop files here!" });
            Assert.Equal(1, Logged("Log: Please drom files inside import view"));

            // Later drags reuse the open window. Dropping the same chair on a second view must be
            // refused.
            Drag(Out("Chair.fbx"));
            DropOn(window, "Avatar");
            Drag(Out("Chair.fbx"));
            DropOn(window, "Inventory");
            Drag(Out("Pack"));
            DropOn(window, "Avatar");
            Drag(Out("Pack"));
            DropOn(window, "Avatar");

            // The three items are the chair plus the folder's two files. The first item keeps the
            // AVATAR type of its first drop.
            Assert.Equal(3, ImportWindow.ImportItems.Count);   // the dropped folder's files once
            Assert.Equal(BundleObjectType.AVATAR, ImportWindow.ImportItems[0].BundleType);
            Assert.Equal(1, Logged("Warning: Unable to add the same file."));
        }

        [Fact]
        public void ImportAllFiles_RefusesAFolderOutsideTheProjectOrNone_ThenCopiesIntoTheChosenOne_AndCloses()
        {
            // A chair already exists at the target, so the import must choose a free name.
            Write("Project/Assets/Models/Chair.fbx", "older chair");
            var window = Drag(Out("Chair.fbx"), Out("Pack"));
            DropOn(window, "Dorranix");

            // Answering with the Downloads folder, which is outside the project, and then
            // cancelling each logs its own warning. Neither removes any of the three items.
            EditorHost.Do("answer " + Out(""));
            Click(window, "Import all files");
            EditorHost.Do("answer cancel");
            Click(window, "Import all files");
            Assert.Equal(1, Logged("Warning: Unable to import files to the folder behind the project."));
            Assert.Equal(1, Logged("Warning: Unable to import files into this folder."));
            Assert.Equal(3, ImportWindow.ImportItems.Count);

            // Only a folder under Assets is accepted. The import then copies everything and closes
            // the window.
            EditorHost.Do("answer " + _assets + "/Models");
            Click(window, "Import all files");

            Assert.Equal("chair model", File.ReadAllText(_assets + "/Models/Chair 1.fbx"));   // under a free name
            Assert.True(File.Exists(_assets + "/Models/Pack/a.png"));                // a dropped folder keeps its tree
            Assert.True(File.Exists(_assets + "/Models/Pack/Sub/b.fbx.meta"));       // the asset database refreshed
            Assert.Empty(Engine.AllObjects.OfType<ImportWindow>());
        }

        [Fact]
        public void NewModel_IsHumanoidReadableWithAnimation_AndTheApiLevelIsSetOnce()
        {
            // NET_Standard_2_0 already counts as a correct API level.
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_Standard_2_0);
            Write("Project/Assets/Hero.fbx", "hero");
            Write("Project/Assets/Old.fbx", "old");
            // An existing meta that names Generic keeps that animation type. Only the new Hero
            // model gets Human, readable and animation import.
            Write("Project/Assets/Old.fbx.meta", "{ \"animationType\": \"Generic\" }");

            AssetDatabase.Refresh();

            var hero = (ModelImporter)AssetImporter.GetAtPath("Assets/Hero.fbx");
            Assert.Equal(ModelImporterAnimationType.Human, hero.animationType);
            Assert.True(hero.isReadable);
            Assert.True(hero.importAnimation);
            Assert.Equal(ModelImporterAnimationType.Generic, ((ModelImporter)AssetImporter.GetAtPath("Assets/Old.fbx")).animationType);
            Assert.True(ModelImportPostprocessor.IsCorrectPlayerSettings);

            // After the API level is changed back, the next import leaves IsCorrectPlayerSettings
            // false. Across both refreshes the import message is logged only once.
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_2_0);
            Write("Project/Assets/Villain.fbx", "villain");
            AssetDatabase.Refresh();

            Assert.False(ModelImportPostprocessor.IsCorrectPlayerSettings);
            Assert.Equal(1, Logged("RalroNor has imported. Version 0.1.4!!"));
        }
    }
}
