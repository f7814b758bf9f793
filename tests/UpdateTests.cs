using System;
using System.IO;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.Server;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    [Collection("Backend")]
    public class UpdateTests : IDisposable
    {
        private readonly BackendServer _server;
        private readonly string _savedVersion;
        private readonly string _savedDataPath;
        private readonly string _project;

        public UpdateTests(BackendFixture backend)
        {
            _server = backend.Server;
            _savedVersion = _server.CurrentVersion;
            _savedDataPath = Engine.dataPath;
            _project = Path.Combine(Path.GetTempPath(), "raldavio-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_project, "Assets"));
            Engine.dataPath = Path.Combine(_project, "Assets");
        }

        public void Dispose()
        {
            _server.CurrentVersion = _savedVersion;
            Engine.dataPath = _savedDataPath;
            Directory.Delete(_project, true);
        }

        private static UpdateSDKController Check()
        {
            var controller = new UpdateSDKController();
            bool? checkedResult = null;
            controller.OnChecked += isActual => checkedResult = isActual;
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

            NetworkTests.Pump(() => controller.IsDownloaded, controller.GetActualVersionSDK);
            Assert.Equal(100, controller.DownloadProgress);

            controller.UpdateSDK();
            Assert.Equal("0.6.0", File.ReadAllText(Path.Combine(_project, "Assets", "RaldaVio_SDK", "version.txt")));
        }

        [Theory]
        [InlineData("0.4.9", true)]
        [InlineData("1.0", false)]
        public void ServerVersion_IsComparedWithTheSDKs(string serverVersion, bool isActual)
        {
            _server.CurrentVersion = serverVersion;

            Assert.Equal(isActual, Check().IsActualVersionSDK);
        }
    }
}
