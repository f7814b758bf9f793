/*
 * Drives the build flow in the hosted editor against the backend fixture. Each case builds a
 * scene, opens the build window or calls a config directly, drives it with EditorHost commands,
 * then checks screen text, captured log lines, PlayerPrefs and bundle files. The constructor
 * starts the shared host if needed, points Engine.dataPath at a fresh Assets folder, logs in and
 * reads rules.json from the backend's data folder. Dispose undoes each of these steps. Log lines
 * are gathered through Engine.LogWritten under a lock, so Logged can be checked after asynchronous
 * work ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject;
using RaldaVio.SDK.DTO.Validation;
using RaldaVio.SDK.EditorSDK;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.EditorSDK.Windows;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation.Message;
using RaldaVio.SDK.Validation.Rules;
using UnityEditor;
using UnityEditor.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace RaldaVio.SDK.Tests
{
    // The Build & Upload window — validation against the server rules, price info, the encrypted bundle.
    [Collection("Backend")]
    public class BuildTests : IDisposable
    {
        /// <summary>
        /// Parent name the SDK expects models under. Model uses it by default, and the
        /// failing-build case passes another parent to trigger the placement error.
        /// </summary>
        private const string Pivot = "ModelPivot [DROP YOUR MODEL HERE]";
        /// <summary>
        /// Unique per instance, so runs never share a project folder. Dispose deletes it
        /// recursively.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "g2-build-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor replaces Engine.dataPath, so Dispose can restore it.
        /// </summary>
        private readonly string _dataPath = Engine.dataPath;
        private readonly List<string> _log = new List<string>();
        /// <summary>
        /// Rules are read straight from the backend's file rather than fetched, so Check and the
        /// price case can validate without waiting on the network.
        /// </summary>
        private readonly RulesObject _rules;
        private readonly BackendFixture _backend;

        public BuildTests(BackendFixture backend)
        {
            _backend = backend;
            // The host is started once per process and then reused. Its folder is outside _root,
            // so deleting _root never removes the host project.
            if (EditorHost.ProjectFolder == null)
                EditorHost.Start(_root + "-host", typeof(BuildAndUploadWindow).Assembly);
            Engine.dataPath = Directory.CreateDirectory(_root + "/Assets").FullName;
            // Removes windows and objects left by an earlier case, since editor state is static
            // and shared.
            Clear();
            backend.LogIn("creator", "creator-pass");
            _rules = JsonConvert.DeserializeObject<RulesObject>(File.ReadAllText(Path.Combine(backend.Server.DataFolder, "rules.json")));
            // Subscribed last, so messages from setup and login are not collected.
            Engine.LogWritten += OnLog;
        }

        public void Dispose()
        {
            // Unsubscribed first, so teardown messages do not reach the list.
            Engine.LogWritten -= OnLog;
            // The full build case ends in play mode, which is stopped through the host before the
            // scene is cleared.
            if (Engine.isPlaying)
                EditorHost.Do("stop");
            Clear();
            DataController.ClearRegistryKey();
            Engine.dataPath = _dataPath;
            Directory.Delete(_root, true);
        }

        private static void Clear()
        {
            // ToList copies the sequence first, so closing windows or destroying objects does not
            // change what is being walked.
            foreach (var window in Engine.AllObjects.OfType<Window>().ToList())
                window.Close();
            Selection.activeGameObject = null;
            foreach (var go in Engine.RootGameObjects.ToList())
                UnityEngine.Object.DestroyImmediate(go);
        }

        /// <summary>
        /// Locked because log lines may arrive from asynchronous work while a case is reading them.
        /// </summary>
        private void OnLog(string line) { lock (_log) _log.Add(line); }

        /// <summary>
        /// Matches any line containing the text, not only whole lines.
        /// </summary>
        private bool Logged(string text) { lock (_log) return _log.Any(l => l.Contains(text)); }

        // A model under the pivot: one renderer per part, a box collider, the config; selected, so its inspector fills it in.
        private static T Model<T>(string name, int parts = 1, string parent = Pivot) where T : BundleObjectConfig
        {
            var pivot = new GameObject(parent) { layer = LayerMask.NameToLayer("Ignore Raycast") };
            var model = new GameObject(name);
            model.transform.SetParent(pivot.transform);
            for (int i = 0; i < parts; i++)
            {
                var part = new GameObject("Part" + i);
                part.transform.SetParent(model.transform);
                // Each part gets a one-triangle mesh, so the part count is the mesh count. Two
                // parts give 2 meshes, which the price figures rely on.
                part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
                part.AddComponent<MeshRenderer>().sharedMaterial = new Material("Unlit/Texture");
            }
            model.AddComponent<BoxCollider>();
            var config = model.AddComponent<T>();
            EditorHost.Do("select " + parent + "/" + name);
            return config;
        }

        private static BuildAndUploadWindow OpenBuildWindow()
        {
            // The one-tick wait lets the window's asynchronous rule loading finish.
            // SingleOrDefault returns null when the build refused to keep a window open, and
            // throws if two are open.
            Menu.GetBuildWindow();
            EditorHost.Do("wait 1");
            return Engine.AllObjects.OfType<BuildAndUploadWindow>().SingleOrDefault();
        }

        /// <summary>
        /// Writes one rule's measured value into GeneralInfo. It then validates against that single
        /// rule, taken from the loaded rules for the config's bundle type, and returns only the
        /// message type.
        /// </summary>
        private ValidationMessageType Check(BundleObjectConfig config, int rule, string value)
        {
            config.GeneralInfo.SetInfoByRuleType(rule, value);
            return config.GetValidationResult(_rules.GetRulesByBundleType(config.BundleType).GetRuleItemByRule(rule)).MsgType;
        }

        [Fact]
        public void Window_ShowsUserModelAndGroupedMessages_AndThePriceInfo()
        {
            Model<BuildingItemConfig>("Chair", 2);
            OpenBuildWindow();

            string screen = EditorHost.Do("show");
            // For two parts, 19 is 2 meshes × 5 + 2 slots × 4 + 1 collider, the same total the
            // price case computes. Ten messages are accepted, with no errors or warnings.
            foreach (string text in new[] { "Creator", "Mesh Count:", "Price Count:", "19", "Errors (0)", "Warnings (0)", "Accepted (10)", "Meshes count info" })
                Assert.Contains(text, screen);

            // The accepted group starts expanded. The first click on its header collapses it and
            // the second expands it again.
            Assert.DoesNotContain("Meshes count info", EditorHost.Do("click Accepted (10)"));
            Assert.Contains("Meshes count info", EditorHost.Do("click Accepted (10)"));
            Assert.Contains("Meshes count are OK", EditorHost.Do("click Meshes count info"));

            screen = EditorHost.Do("click Price Info");
            // The price window's text follows its heading in the same screen dump, so it is cut
            // out to avoid matching the build window's numbers.
            var price = screen.Substring(screen.IndexOf("=== Price Info ==="));
            // Carriage returns are stripped so the newline-delimited checks hold on any
            // line-ending convention.
            Assert.Contains("MESHES\n10\n", price.Replace("\r", ""));
            Assert.Contains("Total\n19", price.Replace("\r", ""));

            EditorHost.Do("click Accepted (10)");   // back on Build & Upload
            Model<BuildingItemConfig>("Lamp");      // picked in the Hierarchy, Price Info still open
            Menu.GetBuildWindow();                  // focused again: Init on the lamp, whose rules are still on their way
            Gui.Draw("", 500, Engine.AllObjects.OfType<BuildAndUploadWindow>().Single().OnGUI);
            // Drawing Price Info while the lamp's rules are still loading must not produce an
            // exception in the rendered output.
            Assert.DoesNotContain("Exception", Gui.Render("", Gui.Draw("", 500, Engine.AllObjects.OfType<PriceInfoWindow>().Single().OnGUI)));
            // After one tick, the lamp's single part prices at 1 × 5 + 1 × 4 + 1 collider = 10.
            Assert.Contains("Price Count:\n10\n", EditorHost.Do("wait 1").Replace("\r", ""));
        }

        [Fact]
        public void Window_SaysWhyItCannotDraw_AndAFailedValidateStopsTheBuild()
        {
            var window = OpenBuildWindow();
            // With nothing selected, the window still opens and explains what to select.
            Assert.Contains("Please select gameobject with [BundleObjectConfig] script.", EditorHost.Do("show"));

            // Play mode is toggled directly and drawn once, so only the play-mode message is
            // checked.
            Engine.isPlaying = true;
            Assert.Contains("Please Exit from Play Mode.", Gui.Render("", Gui.Draw("Build & Upload", 500, window.OnGUI)));
            Engine.isPlaying = false;

            // Two plain objects are selected at once, and Init must log that only one may be
            // chosen.
            Selection.objects = new UnityEngine.Object[] { new GameObject("A"), new GameObject("B") };
            window.Init();
            Assert.True(Logged("Please select only one Game Object with [BundleObjectConfig] component."));
            Clear();

            // The model sits under "Stage" instead of the pivot, so Build logs the parent error,
            // closes the window and writes no bundle.
            Model<AvatarConfig>("Hero", 1, "Stage");
            OpenBuildWindow();
            EditorHost.Do("click Build");
            Assert.True(Logged("under \"ModelPivot [DROP YOUR MODEL HERE]\" gameobject! Now it has parent with Stage"));
            Assert.Empty(Engine.AllObjects.OfType<BuildAndUploadWindow>());
            Assert.False(File.Exists(BuildAndUploadHelper.PathToBundle));

            // After logout the window shows the login prompt, spelled as the window prints it.
            LoginController.LogOut();
            OpenBuildWindow();
            Assert.Contains("Please Login firts.", EditorHost.Do("show"));
            _backend.LogIn("creator", "creator-pass");
            // Reselecting after logging back in must not throw in the inspector, and the window
            // must then list errors again.
            Assert.DoesNotContain("Exception", EditorHost.Do("select Stage/Hero"));
            OpenBuildWindow();
            Assert.Contains("Errors (", EditorHost.Do("show"));
            Assert.False(Logged("NullReferenceException"));
        }

        [Fact]
        public void Build_MendsPlayerSettings_ThenBuildsTheBundle_StoresItsData_AndStartsPlayMode()
        {
            var item = Model<BuildingItemConfig>("Chair", 2);
            // A deliberately wrong API level means the first Build only corrects player settings
            // and closes the window.
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_2_0);
            OpenBuildWindow();
            EditorHost.Do("click Build");
            Assert.True(ModelImportPostprocessor.IsCorrectPlayerSettings);
            Assert.Empty(Engine.AllObjects.OfType<BuildAndUploadWindow>());
            item.LODObject = item.transform.GetChild(1);   // the price falls from 19 to 10 once the rules validate it again

            // The second Build produces the bundle. Three ticks let the build, the file save and
            // the play-mode start complete.
            OpenBuildWindow();
            EditorHost.Do("click Build");
            EditorHost.Do("wait 3");

            Assert.True(Logged("File saved successfully"));
            Assert.True(Engine.isPlaying);
            Assert.Equal(4, PlayerPrefs.GetInt(SDKPrefsKey.BUNDLE_TYPE_KEY.ToKey()));
            var dto = JsonConvert.DeserializeObject<UploadedAssetBundleDTO>(PlayerPrefs.GetString(SDKPrefsKey.BUNDLE_DTO_KEY.ToKey()));
            Assert.Equal(BundleObjectType.BUILDING_ITEM, dto.ContentType);
            // The stored DTO carries the price from the re-validation, 10 rather than 19.
            Assert.Contains("\"Price\":10", dto.Data);
            // The hash saved in prefs must match the MD5 of the bundle file now on disk.
            Assert.Equal(MD5Helper.GetFileHash(BuildAndUploadHelper.PathToBundle), PlayerPrefs.GetString(SDKPrefsKey.ASSET_BUNDLE_MD5_HASH.ToKey()));
        }

        [Fact]
        public void MainThreadDispatcher_GoesOnAfterAThrowingActionAndACoroutine()
        {
            var ran = new List<string>();
            // The first queued action throws. The dispatcher must still run the coroutine and the
            // later action within one tick, in queue order.
            UnityMainThreadDispatcher.Instance.Enqueue(() => throw new InvalidOperationException("queued"));
            UnityMainThreadDispatcher.Instance.Enqueue(Step(ran));
            UnityMainThreadDispatcher.Instance.Enqueue(() => ran.Add("action"));
            EditorHost.Do("wait 1");
            Assert.Equal(new[] { "coroutine", "action" }, ran);
        }

        private static System.Collections.IEnumerator Step(List<string> ran)
        {
            ran.Add("coroutine");
            yield return null;
        }

        [Fact]
        public void BuiltWorld_DecryptsWithTheUsersKey_BackToTheZip()
        {
            // The ground object is put on a layer named Terrain, with a collider, under the world
            // config.
            Engine.SetLayerName(8, "Terrain");
            var world = new GameObject("World").AddComponent<WorldConfig>();
            world.World360PreviewPos = new Vector3(1, 2, 3);
            new GameObject("Ground") { layer = 8 }.AddComponent<BoxCollider>().transform.SetParent(world.transform);
            EditorHost.Do("select World");
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_4_6);
            OpenBuildWindow();
            Assert.Contains("The Bundle will be verified, after you will build it.", EditorHost.Do("click Build"));
            EditorHost.Do("wait 3");

            // The preview camera position is stored as its components joined by pipes, so (1, 2,
            // 3) becomes "1|2|3".
            Assert.Equal("1|2|3", PlayerPrefs.GetString(SDKPrefsKey.WORLD_PREVIEW_CAM_POS.ToKey()));
            byte[] zip = File.ReadAllBytes(BuildAndUploadHelper.PathToBundleZip);
            byte[] plain = null;
            // Decryption reports its result through a callback, so the output is collected by the
            // lambda and awaited with Pump.
            new AESHelper().DecryptFile(BuildAndUploadHelper.PathToBundle, new AESCryptoTransform(DataController.GetUserID + 16), b => plain = b);
            NetworkTests.Pump(() => plain != null);
            // Decrypted output may be longer than the zip. The zip's bytes must come first, and
            // only zero bytes may follow them.
            Assert.Equal(zip, plain.Take(zip.Length));
            Assert.All(plain.Skip(zip.Length), b => Assert.Equal(0, b));
        }

        [Fact]
        public void Avatar_IntFloatAndBoolThresholds()
        {
            var avatar = Model<AvatarConfig>("Hero");
            int meshes = (int)AvatarValidationRulesType.MESHES, bounds = (int)AvatarValidationRulesType.PARTICLE_BOUNDS;
            int height = (int)AvatarValidationRulesType.AVATAR_HEIGHT, trails = (int)AvatarValidationRulesType.PARTICLE_TRAILS_ENABLED;

            // Mesh counts fall into three bands: 4 gives INFO, 5 gives EXCEPTION and 16 gives
            // ERROR.
            Assert.Equal(ValidationMessageType.INFO, Check(avatar, meshes, "4"));
            Assert.Equal(ValidationMessageType.EXCEPTION, Check(avatar, meshes, "5"));
            Assert.Equal(ValidationMessageType.ERROR, Check(avatar, meshes, "16"));
            Assert.Equal(ValidationMessageType.INFO, Check(avatar, bounds, "10"));
            Assert.Equal(ValidationMessageType.ERROR, Check(avatar, bounds, "11"));
            // Float values are passed as ToString text, the same form Check writes into
            // GeneralInfo.
            Assert.Equal(ValidationMessageType.INFO, Check(avatar, height, 1.7f.ToString()));
            Assert.Equal(ValidationMessageType.ERROR, Check(avatar, height, 2.6f.ToString()));
            Assert.Equal(ValidationMessageType.ERROR, Check(avatar, height, 0.4f.ToString()));
            // The boolean rule treats enabled trails as an exception and disabled trails as
            // accepted.
            Assert.Equal(ValidationMessageType.EXCEPTION, Check(avatar, trails, "True"));
            Assert.Equal(ValidationMessageType.INFO, Check(avatar, trails, "False"));
        }

        [Fact]
        public void BuildingItem_PipeValuesFollowTheValidationMode()
        {
            var item = Model<BuildingItemConfig>("Chair");
            int polygons = (int)BuildingItemValidationRulesType.POLYGONS;

            // In the default mode, 15000 polygons is an exception and 25000 an error.
            // ENABLE_4K_TEXTURES moves each value one band milder.
            Assert.Equal(ValidationMessageType.EXCEPTION, Check(item, polygons, "15000"));
            Assert.Equal(ValidationMessageType.ERROR, Check(item, polygons, "25000"));
            item.ValidationMode = BuildingItemValidationMode.ENABLE_4K_TEXTURES;
            Assert.Equal(ValidationMessageType.INFO, Check(item, polygons, "15000"));
            Assert.Equal(ValidationMessageType.EXCEPTION, Check(item, polygons, "25000"));
        }

        [Fact]
        public void Price_IsHalvedForPartsWithALodObject()
        {
            var item = Model<BuildingItemConfig>("Chair", 2);

            Assert.True(item.Validate());   // no rules: no price
            item.Validate(_rules);
            Assert.Equal(19, item.CalculatedPriceConfig.TotalPrice); // 2 meshes × 5 + 2 slots × 4 + 1 box collider
            item.LODObject = item.transform.GetChild(1);
            item.Validate(_rules);
            Assert.Equal(10, item.CalculatedPriceConfig.TotalPrice); // 2 × 5 × 0.5 + 2 × 4 × 0.5 + 1
        }

        [Fact]
        public void CanBuild_OnlyWithoutAnErrorMessage()
        {
            var item = Model<BuildingItemConfig>("Lamp");
            var validator = new ValidationController(item);
            // ValidationController loads its rules asynchronously, so it is pumped until loaded
            // before it is queried.
            NetworkTests.Pump(() => validator.IsLoaded);
            Assert.True(validator.CanBuild());

            // Adding three lights and re-detecting the general info produces exactly one error,
            // which alone blocks CanBuild.
            for (int i = 0; i < 3; i++)
                new GameObject("Light" + i).AddComponent<Light>().transform.SetParent(item.transform);
            item.DetectModelGeneralInfo();
            Assert.False(validator.CanBuild());
            Assert.Equal(1, validator.GetCountMessageByType(ValidationMessageType.ERROR));
        }
    }
}
