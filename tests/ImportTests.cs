using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Data;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;
using UnityEditor.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    // Issue 10: the Import window (files dragged in from outside the project) and the model import postprocessor.
    [Collection("Backend")]
    public class ImportTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "h1-import-" + Guid.NewGuid().ToString("N"));
        private readonly string _assets;
        private readonly string _outside;
        private readonly List<string> _log = new List<string>();

        public ImportTests()
        {
            _assets = Path.Combine(_root, "Project", "Assets").Replace('\\', '/');
            _outside = Path.Combine(_root, "Downloads");
            // The Import window's backgrounds, as the SDK package brings them.
            string resources = Path.Combine(_assets, "Editor Default Resources", "ImportWindow");
            Directory.CreateDirectory(resources);
            File.WriteAllBytes(Path.Combine(resources, "NormalViewBG.png"), new Texture2D(2, 2).EncodeToPNG());
            File.WriteAllBytes(Path.Combine(resources, "HoverViewBG.png"), new Texture2D(2, 2).EncodeToPNG());
            if (EditorHost.ProjectFolder == null)
                EditorHost.Start(Path.GetDirectoryName(_assets), typeof(ImportWindow).Assembly);
            Engine.dataPath = _assets;
            Directory.CreateDirectory(Path.Combine(_outside, "Pack", "Sub"));
            File.WriteAllText(Path.Combine(_outside, "Chair.fbx"), "chair model");
            File.WriteAllText(Path.Combine(_outside, "Table.obj"), "table");
            File.WriteAllText(Path.Combine(_outside, "Pack", "a.png"), "a");
            File.WriteAllText(Path.Combine(_outside, "Pack", "Sub", "b.fbx"), "b");
            DataController.ClearRegistryKey();
            Engine.LogWritten += OnLog;
        }

        public void Dispose()
        {
            Engine.LogWritten -= OnLog;
            DragAndDrop.paths = new string[0];
            foreach (var window in Engine.AllObjects.OfType<ImportWindow>().ToList())
                window.Close();
            DataController.ClearRegistryKey();
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        private void OnLog(string line)
        {
            lock (_log) _log.Add(line);
        }

        private int Logged(string text)
        {
            lock (_log) return _log.Count(l => l.Contains(text));
        }

        private string Out(string name) => Path.Combine(_outside, name).Replace('\\', '/');

        // One OnGUI of the window; hoverY puts the mouse of the Repaint pass over the window (the drag hovering it).
        private static List<GuiLine> Draw(ImportWindow window, GuiAction action = null, float hoverY = -1) =>
            Gui.Draw("Import Window", 600, () =>
            {
                if (hoverY >= 0 && Event.current.type == EventType.Repaint)
                    Event.current.mousePosition = new Vector2(300, hoverY);
                window.OnGUI();
            }, action);

        private static List<string> Texts(ImportWindow window) => Draw(window).Select(l => l.Text).ToList();

        // Drags files in from outside: the editor opens the Import window; then they are dropped on a view.
        private static ImportWindow Drag(params string[] paths)
        {
            DragAndDrop.paths = paths;
            WindowGenerator.EditorUpdate();
            return Engine.AllObjects.OfType<ImportWindow>().Single();
        }

        private static void DropOn(ImportWindow window, string view)
        {
            Draw(window, null, 10);     // the drag enters the window: the four views appear
            Draw(window, null, 10);     // ... and passes over the first one
            Draw(window, new GuiAction { Verb = "drop", Target = view });
            DragAndDrop.paths = new string[0];
        }

        [Fact]
        public void Drop_ListsEachFileWithSizeAndType_AndXRemovesOne()
        {
            var window = Drag(Out("Chair.fbx"), Out("Table.obj"));
            DropOn(window, "Building");

            var screen = Texts(window);
            int row = screen.IndexOf("Chair.fbx");
            Assert.Equal(new[] { "Chair.fbx", "11.0 Byte", "Building item", "[1] x" }, screen.Skip(row).Take(4));
            Assert.Contains("Table.obj", screen);
            Assert.Contains("[3] Import all files", screen);

            Draw(window, new GuiAction { Verb = "click", Target = "x" });

            Assert.Equal(new[] { "Table.obj" }, ImportWindow.ImportItems.Select(i => i.Name));
            Assert.DoesNotContain("Chair.fbx", Texts(window));
        }

        [Fact]
        public void Drop_RefusesTheSameFileTwice_AndADropOutsideTheViews()
        {
            var window = Drag(Out("Chair.fbx"));
            DropOn(window, "Avatar");
            Drag(Out("Chair.fbx"));
            DropOn(window, "Inventory");

            Assert.Single(ImportWindow.ImportItems);
            Assert.Equal(BundleObjectType.AVATAR, ImportWindow.ImportItems[0].BundleType);
            Assert.Equal(1, Logged("Warning: Unable to add the same file."));

            Drag(Out("Table.obj"));
            Draw(window);
            Draw(window, new GuiAction { Verb = "drop", Target = "Drop files here!" });
            Assert.Single(ImportWindow.ImportItems);
            Assert.Equal(1, Logged("Please drom files inside import view"));
        }

        [Fact]
        public void ImportItem_NamesItsFile_AndFindsAFreeDestinationName()
        {
            string models = _assets + "/Models";
            Directory.CreateDirectory(models + "/Pack/Sub");
            File.WriteAllText(models + "/Chair.fbx", "");
            File.WriteAllText(models + "/Chair 1.fbx", "");

            var chair = new ImportItem(Out("Chair.fbx"), BundleObjectType.AVATAR);
            var inPack = new ImportItem(Out("Pack/Sub/b.fbx"), BundleObjectType.AVATAR, Out("Pack"));

            Assert.Equal(new[] { "Chair.fbx", "Chair", ".fbx" }, new[] { chair.Name, chair.NameWithoutExtension, chair.Extension });
            Assert.False(chair.IsHaveRelativePath);
            Assert.Equal(models + "/Chair 2.fbx", chair.GetDestFileName(models));
            Assert.Equal("Assets/Models/Chair 2.fbx", chair.AssetPath);
            Assert.Equal("Pack/Sub", inPack.RelativePath);
            Assert.Equal(models + "/Pack/Sub/b.fbx", inPack.GetDestFileName(models));
        }

        [Fact]
        public void ImportAllFiles_CopiesIntoTheChosenFolder_RefreshesAndCloses()
        {
            Directory.CreateDirectory(_assets + "/Models");
            File.WriteAllText(_assets + "/Models/Chair.fbx", "older chair");
            var window = Drag(Out("Chair.fbx"), Out("Pack"));
            DropOn(window, "Dorranix");
            EditorHost.Do("answer " + _assets + "/Models");

            Draw(window, new GuiAction { Verb = "click", Target = "Import all files" });

            Assert.Equal("chair model", File.ReadAllText(_assets + "/Models/Chair 1.fbx"));
            Assert.True(File.Exists(_assets + "/Models/Pack/a.png"));
            Assert.True(File.Exists(_assets + "/Models/Pack/Sub/b.fbx"));
            Assert.True(File.Exists(_assets + "/Models/Pack/Sub/b.fbx.meta"));   // the asset database refreshed
            Assert.Empty(Engine.AllObjects.OfType<ImportWindow>());
        }

        [Fact]
        public void ImportAllFiles_RefusesAFolderOutsideTheProject_OrNone()
        {
            var window = Drag(Out("Chair.fbx"));
            DropOn(window, "Avatar");

            EditorHost.Do("answer " + _outside);
            Draw(window, new GuiAction { Verb = "click", Target = "Import all files" });
            EditorHost.Do("answer cancel");
            Draw(window, new GuiAction { Verb = "click", Target = "Import all files" });

            Assert.Equal(1, Logged("Warning: Unable to import files to the folder behind the project."));
            Assert.Equal(1, Logged("Warning: Unable to import files into this folder."));
            Assert.Single(ImportWindow.ImportItems);
            Assert.Single(Engine.AllObjects.OfType<ImportWindow>());
        }

        [Fact]
        public void NewModel_IsHumanoidReadableWithAnimation_AndTheApiLevelIsSetOnce()
        {
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_Standard_2_0);
            File.WriteAllText(_assets + "/Hero.fbx", "hero");
            File.WriteAllText(_assets + "/Old.fbx", "old");
            File.WriteAllText(_assets + "/Old.fbx.meta", "{ \"animationType\": \"Generic\", \"isReadable\": false }");

            AssetDatabase.Refresh();

            var hero = (ModelImporter)AssetImporter.GetAtPath("Assets/Hero.fbx");
            Assert.Equal(ModelImporterAnimationType.Human, hero.animationType);
            Assert.True(hero.isReadable);
            Assert.True(hero.importAnimation);
            Assert.Equal(ModelImporterAnimationType.Generic, ((ModelImporter)AssetImporter.GetAtPath("Assets/Old.fbx")).animationType);
            Assert.True(ModelImportPostprocessor.IsCorrectPlayerSettings);

            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_2_0);
            File.WriteAllText(_assets + "/Villain.fbx", "villain");
            AssetDatabase.Refresh();

            Assert.Equal(ModelImporterAnimationType.Human, ((ModelImporter)AssetImporter.GetAtPath("Assets/Villain.fbx")).animationType);
            Assert.False(ModelImportPostprocessor.IsCorrectPlayerSettings);
            Assert.Equal(1, Logged("RalroNor has imported. Version 0.1.4!!"));
        }
    }
}
