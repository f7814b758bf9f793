/*
 * Opens the Manage Uploaded Content window through the SDK menu and checks its drawn text.
 * Gui.Draw renders OnGUI 800 wide, optionally performing a click on a labelled control, and Texts
 * keeps the non-empty strings. Bundles are uploaded directly through NetworkManager. Requests
 * complete only while Pump ticks MainLoop, so DrawUntil redraws until the screen meets a
 * condition. The constructor clears the session and hooks the engine log; Dispose unhooks it,
 * closes every EditorWindow and clears the session again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Windows;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    // The Manage Uploaded Content window against the backend stand-in.
    [Collection("Backend")]
    public class UploadedContentTests : IDisposable
    {
        private const string Title = "Manage Uploaded Content";
        private readonly BackendFixture _backend;
        /// <summary>
        /// Written by OnLog under a lock and read under the same lock.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public UploadedContentTests(BackendFixture backend)
        {
            _backend = backend;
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

        private static void Pump(Func<bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                MainLoop.Tick();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Empty strings are dropped, so the row arithmetic in the listing test counts only visible
        /// text.
        /// </summary>
        private static List<string> Texts(List<GuiLine> lines) => lines.Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();

        /// <summary>
        /// With no click the window is only drawn; otherwise the click is made on the control with
        /// that label.
        /// </summary>
        private static List<string> Draw(Window window, string click = null) =>
            Texts(Gui.Draw(Title, 800, window.OnGUI, click == null ? null : new GuiAction { Verb = "click", Target = click }));

        // Draws the window until its screen satisfies done (the requests finish on the main loop).
        private static List<string> DrawUntil(Window window, Func<List<string>, bool> done)
        {
            List<string> screen = null;
            // The screen is saved inside the predicate, so the screen that satisfied it is
            // returned.
            Pump(() => done(screen = Draw(window)));
            return screen;
        }

        // Uploads a bundle of the logged-in user as the play-mode upload view does.
        private static void Upload(BundleObjectType type, string name)
        {
            var form = new WWWForm();
            // The file holds "bundle " plus the name; the preview is a 4x4 PNG.
            form.AddBinaryData("file", Encoding.UTF8.GetBytes("bundle " + name));
            form.AddBinaryData("preview", new Texture2D(4, 4).EncodeToPNG());
            string dto = JsonConvert.SerializeObject(new UploadedAssetBundleDTO { ContentType = type, Name = name, IsPublic = true, Author = DataController.GetAuthor });
            string ok = null, err = null;
            // Run as a coroutine with no owner on MainLoop; the wait ends on either callback, and
            // the test fails on an error.
            MainLoop.StartCoroutine(null, NetworkManager.CreatePostRequest(
                URLContainer.BASE_IMPORT_ADDRESS + URLContainer.UPLOAD_BUNDLE, s => ok = s, e => err = e, null, form, dto));
            Pump(() => ok != null || err != null);
            Assert.Null(err);
        }

        private static string Get(string url)
        {
            string reply = null;
            // Both success and error fill reply, so only the caller's comparison tells them apart.
            NetworkManager.CreateGetRequest(url, s => reply = s, e => reply = e);
            Pump(() => reply != null);
            return reply;
        }

        private static UploadContentWindow Open()
        {
            EditorSDK.Menu.GetManageUploadedContent();
            // Single requires exactly one open window, which Dispose's closing of all windows
            // keeps true between tests.
            return Engine.AllObjects.OfType<UploadContentWindow>().Single();
        }

        [Fact]
        public void Window_ShowsTheUserAndTheTabs_AndATabListsItsBundles()
        {
            _backend.LogIn("creator", "creator-pass");
            // The random suffix keeps the name unique among the creator's inventory objects, which
            // Uploaded-style lookups by name depend on.
            string name = "Lamp " + Guid.NewGuid().ToString("N").Substring(0, 6);
            Upload(BundleObjectType.INVENTORY_OBJECT, name);
            var window = Open();

            // Tab counts load from the backend, so the screen is redrawn until the Inventory count
            // is non-zero.
            var screen = DrawUntil(window, s => s.Any(l => l.Contains("Inventory Objects(") && !l.Contains("(0)")));
            Assert.Contains("Creator", screen);
            Assert.Contains("creator", screen);
            foreach (string tab in new[] { "Inventory Objects(", "Building Items(", "Avatars(", "Dorranix Worlds(" })
                Assert.Contains(screen, l => l.Contains(tab));

            Draw(window, "Inventory Objects");
            screen = DrawUntil(window, s => s.Contains(name) && !s.Contains("Wait..."));
            int row = screen.IndexOf(name);
            // A bundle's row shows author, name and visibility as three consecutive text lines.
            Assert.Equal(new[] { "Creator", name, "Public" }, screen.Skip(row - 1).Take(3));
            Assert.Contains("Delete", screen);
        }

        [Fact]
        public void Delete_RemovesTheBundleOnTheBackend_AndReloadsTheTab()
        {
            _backend.LogIn("newcomer", "newcomer-pass");
            Upload(BundleObjectType.AVATAR, "Doll");
            var window = Open();
            Draw(window);
            Draw(window, "Avatars");
            DrawUntil(window, s => s.Contains("Doll"));

            Draw(window, "Delete");

            // The GET is repeated until the list is empty, which requires that the Doll was
            // newcomer's only avatar.
            Pump(() => Get(URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_BUNDLE_INFO_LIST_BY_CONTENT_TYPE + "AVATAR") == "[]");
            var screen = DrawUntil(window, s => s.Contains("There is nothing here!!"));
            Assert.Contains(screen, l => l.Contains("Avatars(0)"));
        }

        [Fact]
        public void EmptyTab_SaysThereIsNothingHere()
        {
            _backend.LogIn("newcomer", "newcomer-pass");
            var window = Open();
            Draw(window);

            Draw(window, "Inventory Objects");

            var screen = DrawUntil(window, s => s.Contains("There is nothing here!!"));
            Assert.Contains(screen, l => l.Contains("Inventory Objects(0)"));
        }

        [Fact]
        public void LoggedOut_TheWindowDoesNotOpen_AndAskToLogIn()
        {
            // No one is logged in because the constructor cleared the registry key.
            EditorSDK.Menu.GetManageUploadedContent();

            Assert.Empty(Engine.AllObjects.OfType<UploadContentWindow>());
            lock (_log) Assert.Contains("Warning: Please logged in!!!!!", _log);
        }
    }
}
