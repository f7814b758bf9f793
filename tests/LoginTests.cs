/*
 * Tests the editor's login flow end to end against the shared backend. Each test either drives
 * windows through scripted editor commands or calls the login controller directly, then pumps the
 * main loop until the answer arrives and checks the stored user, the remember-me flag and the
 * rendered screen text. The constructor starts the editor host once per process. Both the
 * constructor and Dispose close every open window and clear the stored registry key, so each test
 * begins with no user and no windows. Engine log lines are captured, so tests can assert on error
 * messages and opened URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor.StandIn;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    /// <summary>
    /// Joining the "Backend" collection makes xUnit inject the one shared BackendFixture, whose
    /// creation sets the server address first, and runs these tests one after another with
    /// NetworkTests.
    /// </summary>
    [Collection("Backend")]
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Engine log lines seen during this test; OnLog and Logged both lock it, so adds and
        /// searches never interleave.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public LoginTests(BackendFixture backend)
        {
            // The host starts only when no project folder is set, so the first test creates it in
            // a fresh, uniquely named temp folder and later tests reuse it.
            if (EditorHost.ProjectFolder == null)
                EditorHost.Start(Path.Combine(Path.GetTempPath(), "raldavio-login-" + Guid.NewGuid().ToString("N")), typeof(LoginController).Assembly);
            CloseSDKWindows();
            DataController.ClearRegistryKey();
            // Subscribing after the cleanup keeps this list to this test's lines, and Dispose
            // unsubscribes so a finished instance stops collecting.
            Engine.LogWritten += OnLog;
        }

        public void Dispose()
        {
            Engine.LogWritten -= OnLog;
            CloseSDKWindows();
            DataController.ClearRegistryKey();
        }

        private static void CloseSDKWindows()
        {
            // The window list is copied with ToList before any window closes, so the loop never
            // enumerates the object set while Close runs.
            foreach (var window in Engine.AllObjects.OfType<Window>().ToList())
                window.Close();
        }

        private void OnLog(string line)
        {
            lock (_log) _log.Add(line);
        }

        private bool Logged(string text)
        {
            lock (_log) return _log.Any(l => l.Contains(text));
        }

        // Called on the editor's main thread, as the Splash screen calls it: the answer comes back through the main loop.
        private static void Login(string login, string password, Action<UserInfoDTO> onLoggedIn)
        {
            // Set on the calling thread before LoginController.Login, so the answer is delivered
            // through the main loop that Pump ticks.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new MainLoop.Context());
            LoginController.Login(new LoginDTO { Login = login, Password = password }, onLoggedIn);
        }

        private static void LogIn(string login, string password)
        {
            UserInfoDTO user = null;
            // Waits for both the callback and a stored DataController.User, so callers go on only
            // once the login has been saved.
            NetworkTests.Pump(() => user != null && DataController.User != null, () => Login(login, password, u => user = u));
        }

        [Fact]
        public void SplashScreen_LogsTheUserInAndOut()
        {
            EditorHost.Do("menu RaldaVio SDK/Login");
            EditorHost.Do("type UserName creator");
            // Unlabelled fields are addressed by index: field 3 gets the password, and toggle 4 is
            // the option that the RememberMe assertion below checks.
            EditorHost.Do("type 3 creator-pass");
            EditorHost.Do("toggle 4");
            EditorHost.Do("click Login");
            NetworkTests.Pump(() => LoginController.IsLoggedIn);

            Assert.Contains("You are logged in as Creator user.", EditorHost.Do("show"));
            Assert.True(DataController.RememberMe);
            Assert.Equal("1001", DataController.GetUserID);
            Assert.Equal("0x8c3f1b2a4d5e6f708192a3b4c5d6e7f8091a2b3c", DataController.GetWallet);

            Assert.Contains("Sign in or", EditorHost.Do("click Log Out"));
            Assert.False(LoginController.IsLoggedIn);
            // Log Out must clear both the user ID and the wallet, compared as one tuple.
            Assert.Equal((null, null), (DataController.GetUserID, DataController.GetWallet));
        }

        [Fact]
        public void SplashScreen_RefusesAnEmptyUserName()
        {
            EditorHost.Do("menu RaldaVio SDK/Login");
            // An empty quoted string leaves the user name blank, so Login only writes the error to
            // the log.
            EditorHost.Do("type UserName \"\"");
            EditorHost.Do("click Login");

            Assert.True(Logged("Login error : UserName or Passowrd is null!"));
        }

        [Fact]
        public void SplashScreen_OpensTheSDKsAddresses()
        {
            EditorHost.Do("menu RaldaVio SDK/Login");
            EditorHost.Do("click SDK Documents");
            EditorHost.Do("click Dorranix Website");
            EditorHost.Do("click create a New Account");

            Assert.True(Logged("OpenURL: https://www.vrportal.example/files/AvatarsSDKv2.0.pdf"));
            Assert.True(Logged("OpenURL: https://www.vrportal.example/"));
            Assert.True(Logged("OpenURL: https://www.vrportal.example/register"));
        }

        [Fact]
        public void WrongPassword_LogsTheServersAnswer_AndLogsNoOneIn()
        {
            bool called = false;
            // With a wrong password the callback must never run, so the pump waits for the
            // server's message in the log instead.
            Login("creator", "nope", u => called = true);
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
            Assert.Contains("For security measures, please relogin again before uploading", EditorHost.Do("show"));
        }

        [Fact]
        public void Quit_ForgetsTheLogin_UnlessRememberMeIsOn()
        {
            LogIn("creator", "creator-pass");
            DataController.RememberMe = true;
            // The same host is quit twice: with RememberMe on, the login survives the first quit,
            // and with it off, the second quit drops it.
            EditorHost.Quit();
            Assert.True(LoginController.IsLoggedIn);

            DataController.RememberMe = false;
            EditorHost.Quit();
            Assert.False(LoginController.IsLoggedIn);
        }

        [Fact]
        public void Menu_OpensEachWindowAUserOpensByHand()
        {
            LogIn("creator", "creator-pass");

            foreach (var item in new[] { "Login", "Build & Upload", "Manage Uploaded Content", "SDK Update", "About SDK" })
                EditorHost.Do("menu RaldaVio SDK/" + item);

            // "show" renders every open window under its heading, so one screen proves all five
            // menu items opened.
            var screen = EditorHost.Do("show");
            Assert.Contains("=== RaldaVio SDK ===", screen);
            Assert.Contains("=== Build & Upload ===", screen);
            Assert.Contains("=== Manage Uploaded Content ===", screen);
            Assert.Contains("=== SDK Update ===", screen);
            Assert.Contains("=== About SDK ===", screen);
        }
    }
}
