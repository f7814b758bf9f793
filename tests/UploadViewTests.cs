/*
 * Drives the play-mode upload view against the backend. MakeView seeds PlayerPrefs with the bundle
 * type, DTO and preview camera position, and writes a bundle file and its MD5. It then builds the
 * view's object tree, sets its private fields by reflection, sends Awake, OnEnable and Start and
 * sets play mode on. Tests click, type and wait with Pump, which ticks MainLoop until a condition
 * holds or ten seconds pass, and read the popup's response text. Results are checked on the
 * backend through Listed and Uploaded and the decoded width of the stored preview. One test
 * instead drives the prefab-generated view through the editor host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.MonoBehaviours.Controllers;
using RaldaVio.SDK.MonoBehaviours.Controllers.PreviewCamera;
using RaldaVio.SDK.MonoBehaviours.Controllers.TokenSize;
using UnityEditor;
using UnityEditor.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static RaldaVio.SDK.BundleObject.BundleObjectType;

namespace RaldaVio.SDK.Tests
{
    /// <summary>The play-mode upload view (UploadBundleView.prefab), made and wired as the prefab makes it.</summary>
    [Collection("Backend")]
    public class UploadViewTests : IDisposable
    {
        // EditorApplication.isPlaying = false asks the editor to leave play mode; this is the asked-for state.
        private static readonly FieldInfo s_RequestedPlaying = typeof(EditorApplication).GetField("s_RequestedPlaying", BindingFlags.Static | BindingFlags.NonPublic);
        private readonly BackendFixture _backend;
        /// <summary>
        /// A fresh temp root per test; its Assets folder becomes Engine.dataPath and Dispose
        /// deletes the whole root.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "view" + Guid.NewGuid().ToString("N"));
        private readonly string _savedDataPath = Engine.dataPath;
        /// <summary>
        /// The generated root object; Dispose destroys it if the test has not already.
        /// </summary>
        private GameObject _view;
        private UploadBundleUIController _ui;
        /// <summary>
        /// Controls MakeView creates and keeps so tests can click them and read their text.
        /// </summary>
        private Button _upload, _makeCustom, _cancelCustom, _ok;
        private InputField _name, _description;
        private Toggle _terms, _replace;
        private Dropdown _blockchains, _sizes, _replaceItems;
        private Text _response;

        public UploadViewTests(BackendFixture backend)
        {
            _backend = backend;
            // Each test starts logged in as creator; one test later switches to newcomer.
            _backend.LogIn("creator", "creator-pass");
            Engine.dataPath = Path.Combine(_root, "Assets");
            Directory.CreateDirectory(Path.Combine(Engine.dataPath, "Resources"));
        }

        public void Dispose()
        {
            if (_view != null) UnityEngine.Object.DestroyImmediate(_view);
            MainLoop.Clear();
            Engine.isPlaying = false;
            // Null drops any pending play-mode request, such as one left by the OK button, so the
            // next test does not inherit it.
            s_RequestedPlaying.SetValue(null, null);
            DataController.ClearRegistryKey();
            Engine.dataPath = _savedDataPath;
            // A failed delete of the temp folder is ignored so it does not fail the test.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>
        /// GetComponent is tried first because every GameObject already has a Transform:
        /// Add&lt;Transform&gt; returns that one instead of adding a second.
        /// </summary>
        private static T Add<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// Takes name/value pairs and sets instance fields of any visibility by name; an unknown
        /// name makes GetField return null and the SetValue call throw.
        /// </summary>
        private static void Wire(object target, params object[] fieldsAndValues)
        {
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .SetValue(target, fieldsAndValues[i + 1]);
        }

        /// <summary>
        /// The PlayerPrefs keys and the bundle file must be in place before the behaviours below
        /// start, since the view is built from them.
        /// </summary>
        private void MakeView(BundleObjectType type, long bundleSize = 1000)
        {
            PlayerPrefs.SetInt(SDKPrefsKey.BUNDLE_TYPE_KEY.ToKey(), (int)type);
            PlayerPrefs.SetString(SDKPrefsKey.BUNDLE_DTO_KEY.ToKey(), JsonConvert.SerializeObject(new UploadedAssetBundleDTO { ContentType = type, Gender = AvatarGenderType.MALE }));
            PlayerPrefs.SetString(SDKPrefsKey.WORLD_PREVIEW_CAM_POS.ToKey(), "1|2|3");
            // Writes the bundle file and stores its hash, so the upload's file and change checks
            // pass until a test alters the file.
            WriteBundle(bundleSize);

            _view = new GameObject("Upload View UI [AUTO GENERATED]");
            _view.transform.position = new Vector3(0, 1, 100);
            var camera = Add<Camera>(_view, "Preview Camera");
            var preview = camera.gameObject.AddComponent<PreviewCameraController>();
            preview.PreviewCamera = camera;
            var panel = Add<Transform>(Add<Transform>(_view, "Canvas").gameObject, "Panel").gameObject;
            _ui = panel.AddComponent<UploadBundleUIController>();
            var uploader = panel.AddComponent<UploadBundleController>();
            uploader.UploadViewRef = _ui;
            (_upload, _makeCustom, _cancelCustom) = (Add<Button>(panel, "Upload"), Add<Button>(panel, "Make custom preview"), Add<Button>(panel, "Cancel"));
            _cancelCustom.gameObject.SetActive(false);
            _name = Add<InputField>(panel, "Name");
            _name.gameObject.AddComponent<InputModelNameController>();
            _description = Add<InputField>(panel, "Description");
            _terms = Add<Toggle>(panel, "Terms");
            var isPublic = Add<Toggle>(panel, "Is public");
            isPublic.isOn = true;
            var blockchain = Add<BlockchainTypeSelectControl>(panel, "Blockchain");
            // Each assignment inside the Wire calls both fills the private field and keeps the
            // control for the tests.
            Wire(blockchain, "_blockchainDropdown", _blockchains = blockchain.gameObject.AddComponent<Dropdown>());
            var size = Add<TokenSizeUiSelectControl>(panel, "Token size");
            Wire(size, "_tokenSizeDropdown", _sizes = size.gameObject.AddComponent<Dropdown>());
            var replace = Add<ReplaceItemController>(panel, "Replace");
            Wire(replace, "_replaceToggle", _replace = Add<Toggle>(replace.gameObject, "Toggle"), "_replaceItemDropdown", _replaceItems = Add<Dropdown>(replace.gameObject, "Items"));
            var progress = uploader.UploadProgressRef = Add<UploadProgressView>(panel, "Progress");
            progress.ProgressView = progress.gameObject.AddComponent<Image>();
            progress.gameObject.SetActive(false);
            var response = Add<UploadResponseView>(panel, "Response");
            response.ViewRef = Add<Transform>(response.gameObject, "Popup").gameObject;
            _response = response.Response = Add<Text>(response.ViewRef, "Message");
            _ok = Add<Button>(response.ViewRef, "OK");
            // OK is hooked to the response view's OkBtn; in the editor-host test clicking it
            // leaves play mode.
            _ok.onClick.AddListener(response.OkBtn);
            // The popup stays hidden until a response is shown.
            response.ViewRef.SetActive(false);

            Wire(_ui, "_readTermsAndConditionsBtn", Add<Button>(panel, "Terms link"), "_uploadBtn", _upload, "_makeCustomPreviewBtn", _makeCustom,
                "_cancelCustomPreviewBtn", _cancelCustom, "_reloadBlockchainTypesBtn", Add<Button>(panel, "Reload"), "_modelNameInputField", _name,
                "_modelDescriptionInputField", _description, "_termsAndConditionsToggle", _terms, "_isPublicToggle", isPublic,
                "_loadOpenSeaInfo", Add<Transform>(panel, "Loading").gameObject, "UploadControllerRef", uploader, "PreviewCameraRef", preview,
                "MoveCameraRef", camera.gameObject.AddComponent<MoveCameraControl>(), "UploadResponseRef", response,
                "BlockchainTypeSelector", blockchain, "TokenSizeUiSelector", size, "ReplaceItemSelector", replace);

            // includeInactive is true so the hidden progress view, Cancel button and popup
            // children get their calls too.
            var behaviours = _view.GetComponentsInChildren<MonoBehaviour>(true);
            // Awake and OnEnable reach every behaviour before any Start, matching Unity's order.
            foreach (var b in behaviours) { Engine.SendMessage(b, "Awake"); Engine.SendMessage(b, "OnEnable"); }
            foreach (var b in behaviours) Engine.SendMessage(b, "Start");
            Engine.isPlaying = true;
            // World views fill the blockchain dropdown from the backend; MakeView waits for its
            // options.
            if (type == DORRANIX_WORLD) Pump(() => _blockchains.options.Count > 0);
        }

        private static void WriteBundle(long size)
        {
            // SetLength gives a zero-filled file of the requested size. After a successful upload
            // the bundle file is gone, which the editor-host test asserts, so tests call this
            // again before a second upload.
            using (var file = File.Create(BuildAndUploadHelper.PathToBundle)) file.SetLength(size);
            PlayerPrefs.SetString(SDKPrefsKey.ASSET_BUNDLE_MD5_HASH.ToKey(), MD5Helper.GetFileHash(BuildAndUploadHelper.PathToBundle));
        }

        private static void Pump(Func<bool> done)
        {
            // done is checked before each pass; the deadline is asserted before every MainLoop
            // tick, with 5 ms sleeps between.
            for (var until = DateTime.UtcNow.AddSeconds(10); !done(); System.Threading.Thread.Sleep(5))
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                MainLoop.Tick();
            }
        }

        private static void Click(Selectable control)
        {
            // Anything that is not a Button is cast to Toggle, so other Selectables throw.
            if (control is Button button) button.OnPointerClick(null); else ((Toggle)control).OnPointerClick(null);
        }

        /// <summary>
        /// The progress view is active only while an upload is running.
        /// </summary>
        private bool Progressing => _ui.UploadControllerRef.UploadProgressRef.gameObject.activeSelf;

        private static IEnumerable<string> Options(Dropdown dropdown) => dropdown.options.Select(o => o.text);

        private void TypeName(string text)
        {
            // Typed one character at a time so the name field's InputModelNameController sees each
            // edit; in the editor-host test "Robo Cat!#" is listed on the backend as "Robo Cat".
            _name.text = "";
            foreach (char c in text) _name.text += c;
        }

        private string UploadAndWait()
        {
            // Cleared so the wait below detects the new response rather than an old one.
            _response.text = "";
            Click(_upload);
            Assert.True(Progressing);
            Pump(() => _response.text != "");
            Assert.False(Progressing);
            return _response.text;
        }

        private static JArray Listed(BundleObjectType type)
        {
            using (var client = new WebClient())
            {
                // The token of whoever is logged in, so the list holds that user's bundles.
                client.Headers.Add("Authorization", DataController.GetToken);
                return JArray.Parse(client.DownloadString(URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_BUNDLE_INFO_LIST_BY_CONTENT_TYPE + type));
            }
        }

        /// <summary>
        /// Single throws if no bundle or several bundles have the name.
        /// </summary>
        private static JToken Uploaded(BundleObjectType type, string name) => Listed(type).Single(b => (string)b["name"] == name);

        private static int PngWidth(byte[] png)
        {
            // LoadImage replaces the 1x1 size with the PNG's own dimensions.
            var texture = new Texture2D(1, 1);
            Assert.True(texture.LoadImage(png));
            return texture.width;
        }

        private static int PreviewWidth(JToken bundle) =>
            PngWidth(new WebClient().DownloadData(string.Format(URLContainer.BUNDLES_PREVIEW_LINK, (int)bundle["id"])));

        // As the editor joins it: Build & Upload builds the avatar, generates the view from UploadBundleView.prefab (test data:
        // the prefab is a Unity asset not written here) and starts play mode; the user fills the view in and uploads.
        [Fact]
        public void Avatar_BuiltInTheEditor_IsUploadedFromThePrefabsView_AndOkLeavesPlayMode()
        {
            // The same shared host as UpdateTests, in a folder with a "-host" suffix.
            if (EditorHost.ProjectFolder == null)
                EditorHost.Start(_root + "-host", typeof(UploadBundleUIController).Assembly);
            Engine.dataPath = Path.Combine(_root, "Assets");
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            Directory.CreateDirectory(Path.Combine(Engine.dataPath, "Editor Default Resources"));
            // Build & Upload generates the view from this prefab under Editor Default Resources.
            File.Copy(Path.Combine(data, "UploadBundleView.prefab"), Path.Combine(Engine.dataPath, "Editor Default Resources", "UploadBundleView.prefab"));
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(Engine.dataPath, "Models")).FullName, "hero.fbx"), new byte[2048]);
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_4_6);
            const string panel = "Upload View UI [AUTO GENERATED]/Canvas/Panel/";
            // The waits give the build and the generated view time to appear before typing into
            // the view's fields.
            foreach (string action in new[] { "scene " + Path.Combine(data, "Avatar.json"), "select ModelPivot [DROP YOUR MODEL HERE]/Hero",
                "menu RaldaVio SDK/Build & Upload", "wait 1", "click Build", "wait 3", $"type \"{panel}Name\" Robo Cat!#",
                $"type \"{panel}Description\" A cat", $"toggle \"{panel}Terms\"", $"click \"{panel}Upload\"" })
                EditorHost.Do(action);
            // "show" returns the host's current screen; the success message appears once the
            // upload request completes.
            Pump(() => EditorHost.Do("show").Contains("Message: Upload success!!"));

            // A successful upload removes the built bundle file.
            Assert.False(File.Exists(BuildAndUploadHelper.PathToBundle));
            var bundle = Uploaded(AVATAR, "Robo Cat");
            Assert.Equal("A cat|Creator|True|OTHER", $"{bundle["description"]}|{bundle["author"]}|{bundle["isPublic"]}|{bundle["gender"]}");
            Assert.Equal(512, PreviewWidth(bundle));

            // OK asks the editor to leave play mode; the wait lets that request take effect.
            EditorHost.Do($"click \"{panel}Response/Popup/OK\"");
            EditorHost.Do("wait 1");
            Assert.False(Engine.isPlaying);
        }

        [Fact]
        public void Upload_IsRefused_WithoutNameOrTerms_OrWhenTheBundleIsMissingOrChanged()
        {
            // The refusals come in order: name, then terms, then a missing file, then a changed
            // file; none of them starts the progress view.
            MakeView(BUILDING_ITEM);
            Click(_upload);
            Assert.Equal("Please, enter the name of your bundle first.", _response.text);

            TypeName("Lamp");
            Click(_upload);
            Assert.Equal("Please, agree with Terms and Conditions.", _response.text);

            Click(_terms);
            File.Delete(BuildAndUploadHelper.PathToBundle);
            Click(_upload);
            Assert.StartsWith("Bundle is not able to be uploaded.\nBundle file not found in the path", _response.text);

            // New content no longer matches the MD5 stored by WriteBundle.
            File.WriteAllText(BuildAndUploadHelper.PathToBundle, "changed after the build");
            Click(_upload);
            Assert.Equal("Bundle is not able to be uploaded.\nYou replaced or changed the original file.", _response.text);
            Assert.False(Progressing);
        }

        [Fact]
        public void World_OffersTheUsersTokens_SendsThe360Preview_AndReplacesTheChosenWorld()
        {
            MakeView(DORRANIX_WORLD);
            // Size options depend on the chosen chain: index 1, Solana, turns S_FE,M into S,M.
            Assert.Equal(new[] { "Ethereum", "Solana", "FTX" }, Options(_blockchains));
            Assert.Equal(new[] { "S_FE", "M" }, Options(_sizes));
            _blockchains.value = 1;
            Assert.Equal(new[] { "S", "M" }, Options(_sizes));

            TypeName("Isle");
            Click(_terms);
            Assert.Equal("Upload success!!", UploadAndWait());
            // The 360 preview is expected to be six times the 512 width.
            Assert.Equal(6 * 512, PngWidth(_ui.PreviewCameraRef.Preview360Data));
            var world = Uploaded(DORRANIX_WORLD, "Isle");
            var data = JObject.Parse((string)world["data"]);
            Assert.Equal($"75|{(int)BlockchainType.Solana}", $"{data["WorldSize"]}|{data["BlockchainType"]}");

            // A new, larger bundle replaces the file the first upload removed.
            WriteBundle(2000);
            // The replace toggle loads the user's worlds from the backend, so the dropdown is
            // waited for.
            Click(_replace);
            Pump(() => _replaceItems.options.Count > 0);
            Assert.Equal(new[] { "Isle" }, Options(_replaceItems));
            TypeName("Isle Two");
            Assert.Equal("Upload success!!", UploadAndWait());
            // The new upload keeps the replaced world's id while the old name disappears from the
            // list.
            Assert.Equal((int)world["id"], (int)Uploaded(DORRANIX_WORLD, "Isle Two")["id"]);
            Assert.DoesNotContain(Listed(DORRANIX_WORLD), b => (string)b["name"] == "Isle");
        }

        [Fact]
        public void CustomPreview_SwitchesTheButtons_AndIsTheOneSent_UntilCancelled()
        {
            MakeView(AVATAR);
            TypeName("Posed");
            Click(_terms);
            // The custom preview is taken when the button is clicked, so restoring 512 right after
            // proves the 256-wide capture is what gets sent.
            _ui.PreviewCameraRef.PreviewWidth = 256; // the custom preview is the view when the button is pressed
            Click(_makeCustom);
            _ui.PreviewCameraRef.PreviewWidth = 512;
            Assert.False(_makeCustom.gameObject.activeSelf);
            Assert.True(_cancelCustom.gameObject.activeSelf);
            Assert.Equal("Upload success!!", UploadAndWait());
            Assert.Equal(256, PreviewWidth(Uploaded(AVATAR, "Posed")));

            Click(_cancelCustom);
            Assert.True(_makeCustom.gameObject.activeSelf);
            Assert.False(_cancelCustom.gameObject.activeSelf);
            WriteBundle(1000);
            TypeName("Unposed");
            Assert.Equal("Upload success!!", UploadAndWait());
            Assert.Equal(512, PreviewWidth(Uploaded(AVATAR, "Unposed")));
        }

        [Fact]
        public void World_IsRefused_WhenTheBundleIsBiggerThanTheToken_OrNoWalletIsConnected()
        {
            // 80 × 1024 × 1024 bytes is shown as 80.0 MB against the token's 75 MB.
            MakeView(DORRANIX_WORLD, 80L * 1024 * 1024);
            _blockchains.value = 1;
            TypeName("Big");
            Click(_terms);
            Click(_upload);
            Assert.Equal("You are trying to upload the bundle with bigger size (80.0 MB) then your token allows (75 MB).", _response.text);
            // Destroyed here because the second MakeView overwrites _view and Dispose would only
            // destroy the new one.
            UnityEngine.Object.DestroyImmediate(_view);

            // newcomer has no connected wallet: the size dropdown offers only NONE and the upload
            // is refused.
            _backend.LogIn("newcomer", "newcomer-pass");
            MakeView(DORRANIX_WORLD);
            Assert.Equal(new[] { "NONE" }, Options(_sizes));
            TypeName("Mine");
            Click(_terms);
            Click(_upload);
            Assert.Equal("You are not able to upload Asset Bundle of this type.\nBecause your wallet is not connected to your RaldaVio account.", _response.text);
        }
    }
}
