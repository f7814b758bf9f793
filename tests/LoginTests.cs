using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    [Collection("Backend")]
    public class LoginTests : IDisposable
    {
        private readonly List<string> _log = new List<string>();

        public LoginTests(BackendFixture backend)
        {
            DataController.ClearRegistryKey();
            Engine.LogWritten += OnLog;
        }

        public void Dispose()
        {
            Engine.LogWritten -= OnLog;
            foreach (var window in Engine.AllObjects.OfType<EditorWindow>().ToList())
                window.Close();
            DataController.ClearRegistryKey();
        }

        private void OnLog(string line)
        {
            lock (_log) _log.Add(line);
        }

        private bool Logged(string text)
        {
            lock (_log) return _log.Any(l => l.Contains(text));
        }

        private static UserInfoDTO LogIn(string login, string password)
        {
            UserInfoDTO user = null;
            NetworkTests.Pump(() => user != null && DataController.User != null,
                () => LoginController.Login(new LoginDTO { Login = login, Password = password }, u => user = u));
            return user;
        }

        [Fact]
        public void Login_StoresTheUserWithTheTokensClaims()
        {
            var user = LogIn("creator", "creator-pass");

            Assert.Equal("Creator", user.NickName);
            Assert.True(LoginController.IsLoggedIn);
            Assert.Equal("Creator", DataController.User.NickName);
            Assert.Equal("1001", DataController.GetUserID);
            Assert.Equal("0x8c3f1b2a4d5e6f708192a3b4c5d6e7f8091a2b3c", DataController.GetWallet);

            LoginController.LogOut();
            Assert.False(LoginController.IsLoggedIn);
            Assert.Null(DataController.User);
        }

        [Fact]
        public void WrongPassword_LogsTheServersAnswer_AndLogsNoOneIn()
        {
            bool called = false;
            LoginController.Login(new LoginDTO { Login = "creator", Password = "nope" }, u => called = true);
            NetworkTests.Pump(() => Logged("Wrong login or password."));

            Assert.False(called);
            Assert.False(LoginController.IsLoggedIn);
        }

        [Fact]
        public void ExpiredToken_CountsAsLoggedOut_AndOpensTheReloginWindow()
        {
            LogIn("expired", "expired-pass");

            Assert.False(LoginController.IsLoggedIn);
            Assert.Null(DataController.User);
            Assert.Contains(Engine.AllObjects, o => o is ReloginInfoWindow);
        }

        [Fact]
        public void Quit_ForgetsTheLogin_UnlessRememberMeIsOn()
        {
            LogIn("creator", "creator-pass");
            DataController.RememberMe = true;
            RaiseQuitting();
            Assert.True(LoginController.IsLoggedIn);

            DataController.RememberMe = false;
            RaiseQuitting();
            Assert.False(LoginController.IsLoggedIn);
        }

        private static void RaiseQuitting()
        {
            // The editor raises quitting when it closes; WindowGenerator ([InitializeOnLoad]) handles it.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(WindowGenerator).TypeHandle);
            typeof(EditorApplication).GetMethod("RaiseQuitting", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .Invoke(null, null);
        }

        [Fact]
        public void Menu_OpensEachWindowAUserOpensByHand()
        {
            LogIn("creator", "creator-pass");

            Menu.GetLoginWindow();
            Menu.GetBuildWindow();
            Menu.GetManageUploadedContent();
            Menu.GetCheckUpdate();
            Menu.GetAboutSDK();

            var open = Engine.AllObjects.OfType<Window>().Select(w => w.GetType()).ToList();
            Assert.Contains(typeof(SplashScreenWindow), open);
            Assert.Contains(typeof(BuildAndUploadWindow), open);
            Assert.Contains(typeof(UploadContentWindow), open);
            Assert.Contains(typeof(CheckUpdateSDKWindow), open);
            Assert.Contains(typeof(AboutSDKWindow), open);
        }
    }
}
