/*
 * Tests the SDK's network layer against one backend server shared by the whole run. BackendFixture
 * starts that server lazily and sets the server-address environment variable to it. It can also
 * log a user in over plain HTTP and store the reply through DataController's private SaveUserInfo.
 * NetworkTests logs in as creator in its constructor and clears the stored key in Dispose, and its
 * tests send GET, POST and DELETE requests through NetworkManager. Answers arrive as callbacks on
 * the main loop, so every test waits with Pump, which ticks MainLoop until a condition holds or
 * ten seconds pass.
 */
using System;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RaldaVio.SDK;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.Managers;
using RaldaVio.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    /// <summary>One backend stand-in per test run; RALDAVIO_SERVER_URL points at it before URLContainer is first touched.</summary>
    public class BackendFixture
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs this factory at most once, so one
        /// server and one environment setting serve every fixture in the process.
        /// </summary>
        private static readonly Lazy<BackendServer> s_Server = new Lazy<BackendServer>(() =>
        {
            var server = BackendServer.Start();
            Environment.SetEnvironmentVariable(URLContainer.SERVER_URL_VARIABLE, server.BaseUrl);
            return server;
        });

        public BackendServer Server => s_Server.Value;

        /// <summary>
        /// Fails if URLContainer built its import address before the variable was set, because then
        /// the address would not start with this server's URL.
        /// </summary>
        public BackendFixture() => Assert.StartsWith(Server.BaseUrl, URLContainer.BASE_IMPORT_ADDRESS);

        /// <summary>Logs the user in at the stand-in and stores it as the SDK's logged-in user.</summary>
        public void LogIn(string login, string password)
        {
            string json;
            // The login goes through WebClient rather than NetworkManager, so it needs no
            // main-loop pumping.
            using (var client = new System.Net.WebClient())
                json = client.UploadString(URLContainer.BASE_IDENTITY_ADDRESS + URLContainer.LOGIN, JsonConvert.SerializeObject(new { Login = login, Password = password }));
            // SaveUserInfo is private and static, so it is found by reflection and invoked with a
            // null target; renaming it breaks this only at run time.
            typeof(DataController).GetMethod("SaveUserInfo", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { JsonConvert.DeserializeObject<UserInfoDTO>(json) });
        }
    }

    /// <summary>
    /// Binds the name "Backend" to the fixture, so every class marked with that collection receives
    /// the same BackendFixture instance.
    /// </summary>
    [CollectionDefinition("Backend")]
    public class BackendCollection : ICollectionFixture<BackendFixture> { }

    [Collection("Backend")]
    public class NetworkTests : IDisposable
    {
        private readonly BackendFixture _backend;

        public NetworkTests(BackendFixture backend)
        {
            _backend = backend;
            // Every test starts logged in as creator; a test may log in as someone else, which
            // replaces this user.
            _backend.LogIn("creator", "creator-pass");
        }

        public void Dispose() => DataController.ClearRegistryKey();

        /// <summary>Runs start, then ticks the main loop until done() or 10 s pass.</summary>
        public static void Pump(Func<bool> done, Action start = null)
        {
            // The request starts before the first check. The 5 ms sleep keeps the wait loop from
            // spinning a core.
            start?.Invoke();
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                // Once ten seconds pass, this assertion fails with "timed out" instead of looping
                // forever; done() is checked before every tick.
                Assert.True(DateTime.UtcNow < until, "timed out");
                MainLoop.Tick();
                System.Threading.Thread.Sleep(5);
            }
        }

        private static string Get(string url)
        {
            string ok = null, err = null;
            // Done when either callback fires; the error must be null, so any failure surfaces
            // here as an assertion.
            Pump(() => ok != null || err != null, () => NetworkManager.CreateGetRequest(url, s => ok = s, e => err = e));
            Assert.Null(err);
            return ok;
        }

        private JObject Upload(string name)
        {
            var form = new WWWForm();
            form.AddBinaryData("file", Encoding.UTF8.GetBytes("bundle " + name));
            form.AddBinaryData("preview", Encoding.UTF8.GetBytes("png " + name));
            string dto = JsonConvert.SerializeObject(new { Id = 0, ContentType = 4, Name = name, Description = "d", IsPublic = true, Author = "Creator" });
            string ok = null, err = null;
            // Starts at -1 so the check against 1f below proves the progress callback reported
            // completion.
            float progress = -1;
            // The POST is a coroutine, so it is started on the main loop with a null owner and
            // advanced by Pump's ticks.
            Pump(() => ok != null || err != null, () => MainLoop.StartCoroutine(null, NetworkManager.CreatePostRequest(
                URLContainer.BASE_IMPORT_ADDRESS + URLContainer.UPLOAD_BUNDLE, s => ok = s, e => err = e, p => progress = p, form, dto)));
            Assert.Null(err);
            Assert.Equal(1f, progress);
            return JObject.Parse(ok);
        }

        /// <summary>
        /// The upload sends ContentType 4, and the tests expect that bundle to appear in this
        /// BUILDING_ITEM list.
        /// </summary>
        private static JArray ListBuildingItems() =>
            JArray.Parse(Get(URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_BUNDLE_INFO_LIST_BY_CONTENT_TYPE + "BUILDING_ITEM"));

        [Fact]
        public void GetsTheRules()
        {
            string rules = null;
            Pump(() => rules != null, () => NetworkManager.GetRules(s => rules = s, e => rules = "error " + e));
            // Reads the Items of the first entry under "Rules", which must hold 28 items.
            var avatar = (JArray)JObject.Parse(rules)["Rules"][0]["Items"];
            Assert.Equal(28, avatar.Count);
        }

        [Fact]
        public void UploadsListsFetchesThePreviewAndDeletes()
        {
            int id = (int)Upload("Lamp")["id"];
            Assert.Contains(ListBuildingItems(), b => (int)b["id"] == id && (string)b["name"] == "Lamp" && (string)b["userId"] == "1001");

            byte[] preview = null;
            // The error callback stores an empty array, so the pump ends at once and the text
            // assertion fails instead of timing out.
            Pump(() => preview != null, () => NetworkManager.CreateGetRequest(string.Format(URLContainer.BUNDLES_PREVIEW_LINK, id), b => preview = b, e => preview = new byte[0]));
            Assert.Equal("png Lamp", Encoding.UTF8.GetString(preview));

            string deleted = null;
            Pump(() => deleted != null, () => NetworkManager.CreateDeleteRequest(URLContainer.BASE_IMPORT_ADDRESS + URLContainer.REMOVE_BUNDLE + id, s => deleted = s, e => deleted = "error " + e));
            Assert.DoesNotContain("error", deleted);
            Assert.DoesNotContain(ListBuildingItems(), b => (int)b["id"] == id);
        }

        [Fact]
        public void ChecksTheLimitWithTheUsersToken()
        {
            var limit = JsonConvert.DeserializeObject<BundleCountValidationDTO>(Get(URLContainer.BASE_IMPORT_ADDRESS + URLContainer.CHECK_LIMIT_ASSET_BUNDLE + "AVATAR"));
            Assert.Equal(10, limit.MaxCount);
        }

        [Fact]
        public void CallsTheErrorCallbackOnUnauthorizedOrRefused()
        {
            string err = null;
            // Replaces the stored user, so the next request carries the expired login's token and
            // must be answered Unauthorized.
            _backend.LogIn("expired", "expired-pass");
            Pump(() => err != null, () => NetworkManager.CreateGetRequest(URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_SOLANA_WORLDS,
                s => err = "ok", e => err = e));
            Assert.StartsWith("Unauthorized", err);

            err = null;
            // Binding to port 0 lets the system pick a free port; stopping the listener frees it,
            // so nothing listens there and connections are refused.
            var refused = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            refused.Start();
            int port = ((System.Net.IPEndPoint)refused.LocalEndpoint).Port;
            refused.Stop();
            // A null error becomes "", so the pump still ends when the failure carries no message.
            Pump(() => err != null, () => NetworkManager.CreateDeleteRequest($"http://127.0.0.1:{port}/avatars/api/Bundle?id=1", s => err = "ok", e => err = e ?? ""));
            Assert.NotEqual("ok", err);

            err = null;
            Pump(() => err != null, () => NetworkManager.CreateGetRequest($"http://127.0.0.1:{port}/avatars/api/Bundle/rules", s => err = "ok", e => err = e ?? "", null, null));
            Assert.NotEqual("ok", err);
        }

        [Fact]
        public void UnsetSettingLeavesTheCodesOwnAddresses()
        {
            string saved = Environment.GetEnvironmentVariable(URLContainer.SERVER_URL_VARIABLE);
            // A new AppDomain loads URLContainer afresh, so its addresses are built with the
            // variable unset, which cannot happen in this domain, where they are already built.
            // The finally block restores the variable for the other tests.
            var domain = AppDomain.CreateDomain("unset", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Environment.SetEnvironmentVariable(URLContainer.SERVER_URL_VARIABLE, null);
                domain.DoCallBack(ReadAddresses);
            }
            finally
            {
                Environment.SetEnvironmentVariable(URLContainer.SERVER_URL_VARIABLE, saved);
            }
            Assert.Equal("https://import.example/avatars/|https://identity.example/Identity/|https://import.example/assetBundles/{0}.png|https://api.opensea.io/api/v1",
                (string)domain.GetData("addresses"));
            AppDomain.Unload(domain);
        }

        /// <summary>
        /// Runs inside the other domain; since DoCallBack returns nothing, the joined addresses
        /// travel back through SetData.
        /// </summary>
        private static void ReadAddresses() => AppDomain.CurrentDomain.SetData("addresses", string.Join("|", URLContainer.BASE_IMPORT_ADDRESS,
            URLContainer.BASE_IDENTITY_ADDRESS, URLContainer.BUNDLES_PREVIEW_LINK, URLContainer.OPEN_SEA_API));
    }
}
