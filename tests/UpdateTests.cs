/*
 * Runs the SDK update flow against the backend server, with each test setting the version that
 * server advertises. The update check must report whether the SDK is actual. A newer version must
 * download and import into a temporary project, and a build started from the editor menu with an
 * older SDK must end in an update prompt. The constructor saves the server version and
 * Engine.dataPath and points dataPath at a fresh temp project; Dispose puts both back, clears the
 * registry key and deletes the folder. Check is the shared first step of every test but the build
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Windows;
using RaldaVio.Server;
using UnityEditor;
using UnityEditor.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    /// <summary>
    /// Every test here changes the shared fixture's server version, so Dispose must restore it
    /// before the next test in the collection runs.
    /// </summary>
    [Collection("Backend")]
    public class UpdateTests : IDisposable
    {
        private readonly BackendServer _server;
        /// <summary>
        /// Kept so Dispose can put back whatever version the fixture's server had before this test
        /// changed it.
        /// </summary>
        private readonly string _savedVersion;
        private readonly string _savedDataPath;
        private readonly string _project;
        private readonly BackendFixture _backend;

        public UpdateTests(BackendFixture backend)
        {
            _backend = backend;
            _server = backend.Server;
            _savedVersion = _server.CurrentVersion;
            _savedDataPath = Engine.dataPath;
            // The GUID suffix gives each test its own project folder, which Dispose deletes
            // recursively.
            _project = Path.Combine(Path.GetTempPath(), "raldavio-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_project, "Assets"));
            // The import writes into this Assets folder; the newer-version test reads
            // RaldaVio_SDK/version.txt from it.
            Engine.dataPath = Path.Combine(_project, "Assets");
        }

        public void Dispose()
        {
            _server.CurrentVersion = _savedVersion;
            DataController.ClearRegistryKey();
            Engine.dataPath = _savedDataPath;
            Directory.Delete(_project, true);
        }

        private static UpdateSDKController Check()
        {
            var controller = new UpdateSDKController();
            // Nullable so the wait below can tell "no callback yet" from a false result.
            bool? checkedResult = null;
            controller.OnChecked += isActual => checkedResult = isActual;
            // Pump is given CheckUpdateSDK to run and ticks until OnChecked has set checkedResult.
            NetworkTests.Pump(() => checkedResult != null, controller.CheckUpdateSDK);
            Assert.Equal(controller.IsActualVersionSDK, checkedResult);
            Assert.True(controller.IsCheckDone);
            return controller;
        }

        [Fact]
        public void SameVersion_IsTheActualOne()
        {
            _server.CurrentVersion = DataController.CURRENT_VERSION_SDK;

            Assert.True(Check().IsActualVersionSDK);
        }

        [Fact]
        public void NewerVersion_IsDownloaded_AndImportedIntoTheProject()
        {
            _server.CurrentVersion = "0.6.0";

            var controller = Check();
            Assert.False(controller.IsActualVersionSDK);
            Assert.Equal("0.6.0", controller.ServerVersionSDK.ToString());

            // The download is waited for through IsDownloaded; its progress must then read exactly
            // 100.
            NetworkTests.Pump(() => controller.IsDownloaded, controller.GetActualVersionSDK);
            Assert.Equal(100, controller.DownloadProgress);

            // The version.txt content proves the 0.6.0 package was imported into this test's
            // Assets.
            controller.UpdateSDK();
            Assert.Equal("0.6.0", File.ReadAllText(Path.Combine(_project, "Assets", "RaldaVio_SDK", "version.txt")));
        }

        [Fact]
        public void Build_WithAnOlderSDK_AsksForTheUpdate()
        {
            // The editor host is shared with other test classes: only the first test that needs it
            // starts it, with the SDK assembly loaded.
            if (EditorHost.ProjectFolder == null)
                EditorHost.Start(_project, typeof(UpdateSDKController).Assembly);
            // Set again after the host check so the build uses this test's project, whichever test
            // started the host.
            Engine.dataPath = Path.Combine(_project, "Assets");
            _backend.LogIn("creator", "creator-pass");
            var log = new List<string>();
            Action<string> onLog = line => { lock (log) log.Add(line); };
            Engine.LogWritten += onLog;
            // The selection path below names this pivot and its Chair child; the model carries a
            // one-triangle mesh, a renderer, a collider and BuildingItemConfig.
            var pivot = new GameObject("ModelPivot [DROP YOUR MODEL HERE]") { layer = LayerMask.NameToLayer("Ignore Raycast") };
            var model = new GameObject("Chair");
            model.transform.SetParent(pivot.transform);
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material("Unlit/Texture");
            model.AddComponent<BoxCollider>();
            model.AddComponent<BuildingItemConfig>();
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_4_6);
            try
            {
                EditorHost.Do("select ModelPivot [DROP YOUR MODEL HERE]/Chair");
                EditorHost.Do("menu RaldaVio SDK/Build & Upload");
                EditorHost.Do("wait 1");
                // Raised only after the build window is open and before Build is clicked, so the
                // check done on Build finds the SDK out of date.
                _server.CurrentVersion = "0.6.0";
                EditorHost.Do("click Build");
                // The log is read under the same lock the handler writes with.
                NetworkTests.Pump(() => { lock (log) return log.Any(l => l.Contains("Please update SDK first!!")); });

                Assert.Contains("=== SDK Update ===", EditorHost.Do("wait 0.5"));
            }
            finally
            {
                // Handler removed, windows closed, selection cleared and pivot destroyed, so the
                // shared host starts the next test with none of this test's objects.
                Engine.LogWritten -= onLog;
                foreach (var window in Engine.AllObjects.OfType<Window>().ToList())
                    window.Close();
                Selection.activeGameObject = null;
                UnityEngine.Object.DestroyImmediate(pivot);
            }
        }

        /// <summary>
        /// The server versions 0.4.9 and 0.4.10 are expected to count as actual, while 1.0 is not.
        /// </summary>
        [Theory]
        [InlineData("0.4.9", true)]
        [InlineData("0.4.10", true)]
        [InlineData("1.0", false)]
        public void ServerVersion_IsComparedWithTheSDKs(string serverVersion, bool isActual)
        {
            _server.CurrentVersion = serverVersion;

            Assert.Equal(isActual, Check().IsActualVersionSDK);
        }
    }
}
