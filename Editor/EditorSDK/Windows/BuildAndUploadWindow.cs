/*
 * Lets a signed-in user validate, build, encrypt and hand off for upload the one GameObject
 * selected in the editor that carries a BundleObjectConfig. Init captures the selection and
 * creates a ValidationController and an UpdateSDKController. OnGUI then shows the user, the model
 * statistics and the validation messages, which can be filtered by type. Pressing Build runs
 * TryBuildAssetBundle, which makes several checks, saves bundle data to PlayerPrefs and starts an
 * asynchronous SDK version check. The VersionChecked callback then saves a prefab or scene and
 * builds the asset bundles. CreateAssetBundleZip zips and encrypts the output, stores its MD5
 * hash, spawns an upload view and enters play mode.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.CustomElement;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation.Message;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Ionic.Zip;
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.MonoBehaviours.Controllers;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    /// <summary>
    /// Editor window whose fields are rebuilt from the current selection each time Init runs, which
    /// happens on every focus.
    /// </summary>
    public class BuildAndUploadWindow : Window
    {
        #region Vars

        /// <summary>
        /// Scroll offset of the validation message list. It is reset to zero in LoadResources and
        /// kept across OnGUI passes so the list does not jump back while the window stays open.
        /// </summary>
        private Vector2 _messageViewPos;
        /// <summary>
        /// Result of the validator's CanBuild. It is set in Init and recomputed in
        /// TryBuildAssetBundle, and while false it disables the Build button.
        /// </summary>
        private bool _canBuild;
        /// <summary>
        /// Created only once, when still null, by LoadResources.
        /// </summary>
        private GUIStyle _toggleButtonStyleNormal = null;
        private GUIStyle _toggleButtonStyleToggled = null;
        /// <summary>
        /// The editor's active GameObject captured in Init. Every bundle getter reads the component
        /// from it, so it alone decides which object gets built.
        /// </summary>
        private GameObject _selectedObject;
        /// <summary>
        /// Taken from the config's GeneralInfo in Init. While it is null, IsCanDrawGUI returns
        /// false and GetModelSizeAlias falls back to "0 KB".
        /// </summary>
        private ModelGeneralInfo _modelInfo;
        /// <summary>
        /// Created again on every Init. Its OnChecked event is what moves the build from
        /// TryBuildAssetBundle on to VersionChecked.
        /// </summary>
        private UpdateSDKController _updateSDK;
        /// <summary>
        /// Built in Init from the selected config, possibly null. It supplies CanBuild, the load
        /// state, the message counts, the filter mask and the selected message.
        /// </summary>
        private ValidationController _validator;
        /// <summary>
        /// Set only by OpenPriceInfoWindow. DrawHeader pushes fresh pricing into it on every pass,
        /// and OnDisable closes it.
        /// </summary>
        private PriceInfoWindow _priceInfoWindow;
        
        #region TEXTURES

        /// <summary>
        /// Solid-colour backgrounds are generated in LoadResources. The scroll and icon images are
        /// loaded there from editor resources by file name.
        /// </summary>
        private Texture2D _mainBg;
        private Texture2D _topBg;
        private Texture2D _messagesListBg;
        private Texture2D _buildAndUploadIcon;
        private Texture2D _detailBg;
        private Texture2D _deselectSortButtonBg;
        private Texture2D _verticalScrollBg;
        private Texture2D _verticalScrollThumbBg;

        #endregion

        #region STYLES

        /// <summary>
        /// Rebuilt as new objects on every OnGUI pass by InitStyles. They depend on the fonts and
        /// textures that LoadResources has already loaded.
        /// </summary>
        private GUIStyle _buildAndUploadLabelStyle;
        private GUIStyle _infoLabelStyle;
        private GUIStyle _infoValueLabelStyle;
        private GUIStyle _pleaseWaitLabelStyle;
        private GUIStyle _verticalScrollStyle;
        private GUIStyle _verticalScrollThumbStyle;
        private GUIStyle _sortButtonDeselectedStyle;
        private GUIStyle _sortButtonSelectedStyle;

        #endregion

        #region FONTS

        /// <summary>
        /// Loaded in LoadResources. They must be present before InitStyles and InitButtons assign
        /// them to styles.
        /// </summary>
        private Font _sony_Sketch;
        private Font _sourceSansPro_Regular;

        #endregion

        #region Buttons

        /// <summary>
        /// Constructed on the first InitButtons call only. Later passes just call Init on the
        /// existing instances.
        /// </summary>
        private RadialButton _buildBtn;
        private RadialButton _priceInfoBtn;

        #endregion

        #region User

        /// <summary>
        /// Copied from DataController.User in Init. DrawHeader reads its names directly, so
        /// IsCanDrawGUI refuses to draw while it is null.
        /// </summary>
        private UserInfoDTO _currentUser;

        #endregion

        #region Getters

        /// <summary>
        /// Looks the component up again on every access rather than caching it. It returns null
        /// when nothing is selected or when the selected object has no BundleObjectConfig.
        /// </summary>
        private BundleObjectConfig GetBundleObject
        {
            get
            {
                if (_selectedObject == null) return null;

                var result = _selectedObject.GetComponent<BundleObjectConfig>();
                if (result == null) return null;

                return result;
            }
        }

        /// <summary>
        /// With no config this returns the enum's default value, which is the same value its first
        /// member has, so callers check GetBundleObject separately when that matters.
        /// </summary>
        private BundleObjectType GetBundleType
        {
            get
            {
                if (GetBundleObject == null) return default;

                return GetBundleObject.BundleType;
            }
        }
        /// <summary>
        /// Text of the model size for the header, or "0 KB" when Init found no model info.
        /// </summary>
        public string GetModelSizeAlias
        {
            get
            {
                if (_modelInfo == null) return "0 KB";

                return _modelInfo.GetModelSizeAlias();
            }
        }

        #endregion

        #endregion

        #region Unity Functions

        /// <summary>
        /// Resources are loaded here, once per enable, so they exist before the first OnGUI pass
        /// builds styles from them.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            LoadResources();
        }

        /// <summary>
        /// Loads fonts and textures and resets the scroll position. It runs on every OnEnable, so
        /// reopening the window starts the message list at the top.
        /// </summary>
        private void LoadResources()
        {
            if (_toggleButtonStyleNormal == null)
            {
                // The string is converted to the style of that name in the current skin. The
                // toggled copy shows its onActive background as its normal background.
                _toggleButtonStyleNormal = "Button";
                _toggleButtonStyleToggled = new GUIStyle("Button");
                _toggleButtonStyleToggled.normal.background = _toggleButtonStyleToggled.onActive.background;
            }

            _messageViewPos = Vector2.zero;

            _sony_Sketch = (Font)EditorGUIUtility.Load("Fonts/Sony_Sketch.ttf");
            _sourceSansPro_Regular = (Font)EditorGUIUtility.Load("Fonts/SourceSansPro-Regular.ttf");

            // Solid-colour backgrounds from GUIHelper: orange for the header band, dark grey for
            // the body, blue for the detail panel, near-black for the message list and grey for
            // deselected filter icons.
            _topBg = GUIHelper.GetTextureWithColor(new Color32(239, 96, 0, 255));
            _mainBg = GUIHelper.GetTextureWithColor(new Color32(64, 69, 74, 255));
            _detailBg = GUIHelper.GetTextureWithColor(new Color32(57, 82, 107, 255));
            _messagesListBg = GUIHelper.GetTextureWithColor(new Color32(18, 24, 31, 255));
            _deselectSortButtonBg = GUIHelper.GetTextureWithColor(Color.gray);

            // Image textures are looked up by name among the editor's resources.
            _verticalScrollBg = (Texture2D)EditorGUIUtility.Load("ProgressBar_Container.png");
            _buildAndUploadIcon = (Texture2D)EditorGUIUtility.Load("BuildandUpload_TitleIcon.png");
            _verticalScrollThumbBg = (Texture2D)EditorGUIUtility.Load("ProgressBar_Indicator.png");
        }

        /// <summary>
        /// Reads the selection and rebuilds the validator, the user and the SDK checker. When
        /// several objects are selected it clears the selection, user, SDK checker and model info
        /// and returns, so IsCanDrawGUI then draws only the selection prompt.
        /// </summary>
        public override void Init()
        {
            if (Selection.gameObjects != null && Selection.gameObjects.Length > 1)
            {
                Debug.LogWarning("Please select only one Game Object with [BundleObjectConfig] component.");
                _canBuild = false;
                _selectedObject = null;
                _currentUser = null;
                _updateSDK = null;
                _modelInfo = null;
                return;
            }

            // With nothing selected this is null, so GetBundleObject is null and the validator is
            // built for a null config.
            _selectedObject = Selection.activeGameObject;
            _validator = new ValidationController(GetBundleObject);
            _canBuild = _validator.CanBuild();
            _currentUser = DataController.User;
            _updateSDK = new UpdateSDKController();
            // VersionChecked runs when this controller finishes a check that TryBuildAssetBundle
            // starts.
            _updateSDK.OnChecked += VersionChecked;

            // Model info comes from the config itself, so it stays null, and the window stays
            // blank, for objects without a config.
            if (GetBundleObject != null)
                _modelInfo = GetBundleObject.GeneralInfo;
            // Runs on every Init, so the stored bundle data follows the current selection even
            // before Build is pressed.
            SaveAssetBundleData();
        }

        /// <summary>
        /// Persists the bundle type as an int and the asset bundle DTO as JSON. For world bundles
        /// it also stores the 360 preview position as "x|y|z", so (1.5, 0, -2) is saved as
        /// "1.5|0|-2". CreateAssetBundleZip later reads the type back to build the encryption key,
        /// so this must run before a build.
        /// </summary>
        private void SaveAssetBundleData()
        {
            if (GetBundleObject == null) return;

            PlayerPrefs.SetInt(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.BUNDLE_TYPE_KEY), (int)GetBundleType);
            PlayerPrefs.SetString(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.BUNDLE_DTO_KEY), JsonConvert.SerializeObject(GetBundleObject.GetAssetBundleDTO()));

            if(GetBundleType == BundleObjectType.DORRANIX_WORLD)
            {
                // A world-type config is cast to WorldConfig here to reach its preview position.
                var p = (GetBundleObject as WorldConfig).World360PreviewPos;
                PlayerPrefs.SetString(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.WORLD_PREVIEW_CAM_POS), p.x + "|" + p.y + "|" + p.z);
            }
        }
        /// <summary>
        /// Runs on every OnGUI pass and creates fresh styles each time, reusing the fonts and
        /// textures from LoadResources.
        /// </summary>
        public override void InitStyles()
        {
            _buildAndUploadLabelStyle = new GUIStyle("label");
            _buildAndUploadLabelStyle.fontSize = 12;
            _buildAndUploadLabelStyle.fontStyle = FontStyle.Normal;
            _buildAndUploadLabelStyle.alignment = TextAnchor.MiddleLeft;
            _buildAndUploadLabelStyle.normal.textColor = Color.white;
            _buildAndUploadLabelStyle.font = _sourceSansPro_Regular;

            // Scrollbar track and thumb are 6 px wide with custom images. They go into GUI.skin
            // only around the message scroll view.
            _verticalScrollStyle = new GUIStyle("verticalscrollbar");
            _verticalScrollStyle.normal.background = _verticalScrollBg;
            _verticalScrollStyle.fixedWidth = 6;

            _verticalScrollThumbStyle = new GUIStyle("verticalscrollbarthumb");
            _verticalScrollThumbStyle.normal.background = _verticalScrollThumbBg;
            _verticalScrollThumbStyle.fixedWidth = 6;

            // Selected and deselected filter labels differ only in text colour, white or grey, on
            // the same message-list background.
            _sortButtonDeselectedStyle = new GUIStyle("label");
            _sortButtonDeselectedStyle.normal.background = _messagesListBg;
            _sortButtonDeselectedStyle.normal.textColor = new Color32(112, 112, 112, 255);
            _sortButtonDeselectedStyle.alignment = TextAnchor.MiddleCenter;

            _sortButtonSelectedStyle = new GUIStyle("label");
            _sortButtonSelectedStyle.normal.background = _messagesListBg;
            _sortButtonSelectedStyle.normal.textColor = Color.white;
            _sortButtonSelectedStyle.alignment = TextAnchor.MiddleCenter;

            _infoLabelStyle = new GUIStyle("label");
            _infoLabelStyle.normal.textColor = new Color32(186, 185, 193, 255);
            _infoLabelStyle.fontStyle = FontStyle.Bold;

            _infoValueLabelStyle = new GUIStyle("label");
            _infoValueLabelStyle.normal.textColor = Color.white;
            _infoValueLabelStyle.fontStyle = FontStyle.Bold;
            _infoValueLabelStyle.fontSize = 13;

            _pleaseWaitLabelStyle = new GUIStyle("label");
            _pleaseWaitLabelStyle.normal.textColor = Color.white;
            _pleaseWaitLabelStyle.fontStyle = FontStyle.Bold;
            _pleaseWaitLabelStyle.fontSize = 20;
            _pleaseWaitLabelStyle.alignment = TextAnchor.MiddleCenter;
            _pleaseWaitLabelStyle.wordWrap = true;
        }
        /// <summary>
        /// Builds the shared text style of the round buttons, in the Sony_Sketch font with black
        /// text, and a disabled variant with white text. Both buttons are created once and
        /// re-initialised on later passes.
        /// </summary>
        public override void InitButtons()
        {
            GUIStyle normal = new GUIStyle("label");
            normal.fontSize = 24;
            normal.alignment = TextAnchor.MiddleCenter;
            normal.normal.textColor = Color.black;
            normal.font = _sony_Sketch;

            GUIStyle disable = new GUIStyle(normal);
            disable.normal.textColor = Color.white;
            if (_buildBtn == null)
            {
                // The click callback starts the build sequence.
                _buildBtn = new RadialButton("Build", padding: 5, new RadialButtonStyle(backgroundColor: Color.white
                                        ,  textColor: new Color32(239, 96, 0, 255)
                                        ,  pressedState: normal 
                                        ,  disableState: disable),   () => { TryBuildAssetBundle(); });
            }
            else
            {
                _buildBtn?.Init();
            }

            if (_priceInfoBtn == null)
            {
                // Opens the price window. The button is drawn only for building items.
                _priceInfoBtn = new RadialButton("Price Info", padding: 5, new RadialButtonStyle(backgroundColor: Color.white
                                        , textColor: new Color32(239, 96, 0, 255)
                                        , pressedState: normal
                                        , disableState: disable), () => { OpenPriceInfoWindow(); });
            }
            else
            {
                _priceInfoBtn?.Init();
            }
        }
        /// <summary>
        /// Unsubscribes from the current SDK checker and closes any price window this window
        /// opened.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();
            if(_updateSDK != null)
                _updateSDK.OnChecked -= VersionChecked;

            _priceInfoWindow?.Close();
        }
        /// <summary>
        /// Running Init on focus lets a new hierarchy selection take effect when the user returns
        /// to this window. It also stores that selection's bundle data again.
        /// </summary>
        public override void OnFocus()
        {
            Init();
        }

        /// <summary>
        /// Static handler for play mode changes. On return to edit mode it destroys the GameObject
        /// of every active UploadBundleController found, and it does nothing when none exist.
        /// </summary>
        public static void ChangePlayModeState(PlayModeStateChange stateType)
        {
            if(stateType == PlayModeStateChange.EnteredEditMode)
            {
                UploadBundleController[] objs = FindObjectsOfType<UploadBundleController>();
                if (objs == null || objs.Length == 0) return;
                foreach (var obj in objs)
                {
                    DestroyImmediate(obj.gameObject);
                }
            }
        }

        /// <summary>
        /// Gate checked in this order: play mode, login, then a selected config. Each failure draws
        /// a centred message with an action button and returns false. The last line also returns
        /// false, with no message, when model info, the validator or the user is still null.
        /// </summary>
        private bool IsCanDrawGUI()
        {
            if (EditorApplication.isPlaying)
            {
                // The button both leaves play mode and closes this window.
                GUIHelper.DrawMessageOfCenterScreen("Please Exit from Play Mode.", () => { UnityEditor.EditorApplication.isPlaying = false; CloseWindow(); } , "Exit");
                return false;
            }

            if (!LoginController.IsLoggedIn)
            {
                // The button opens the login window and closes this one.
                GUIHelper.DrawMessageOfCenterScreen("Please Login firts.", () => { Menu.GetLoginWindow(); CloseWindow(); }, "Open Login window");
                return false;
            }

            if (GetBundleObject == null)
            {
                // No callback and an empty label, so only the message is shown.
                GUIHelper.DrawMessageOfCenterScreen("Please select gameobject with [BundleObjectConfig] script.", null, "");
                return false;
            }

            return _modelInfo != null && _validator != null && _currentUser != null && GetBundleObject != null;
        }
        /// <summary>
        /// Draws the header, then the Build button once validation has loaded, then either a
        /// loading label, a note for world bundles or the filterable message list.
        /// </summary>
        public override void OnGUI()
        {
            base.OnGUI();

            if (!IsCanDrawGUI()) return;

            // Styles and buttons are set up on every pass, after the gate, so they always use the
            // currently loaded fonts and textures.
            InitStyles();
            InitButtons();

            // Outer vertical group. Every path out of this method must close it, including the
            // early return after a click.
            var mainBgRect = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true));

            if (_mainBg != null)
                GUI.DrawTexture(mainBgRect, _mainBg);

            DrawHeader();

            // The Build button appears only once the validator reports it has loaded.
            if (_validator != null && _validator.IsLoaded)
            {
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                // Disabled while logged out or while the last CanBuild check failed.
                EditorGUI.BeginDisabledGroup(!LoginController.IsLoggedIn || !_canBuild);
                var buildButtonRect = EditorGUILayout.BeginVertical(GUILayout.Height(30), GUILayout.Width(250));
                GUILayout.FlexibleSpace();
                // When DrawButton returns true, the four groups opened above are closed in reverse
                // order before returning. This keeps Begin and End calls balanced while skipping
                // the rest of this pass.
                if (_buildBtn.DrawButton(buildButtonRect))
                {
                    EditorGUILayout.EndVertical();
                    EditorGUI.EndDisabledGroup();
                    EditorGUILayout.EndHorizontal();
                    EditorGUILayout.EndVertical();
                    return;
                }
                EditorGUILayout.EndVertical();
                EditorGUI.EndDisabledGroup();
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }

            GUILayout.Space(5);

            // A missing validator skips the loading label and goes to the else branch.
            if (_validator != null && !_validator.IsLoaded)
            {
                GUIHelper.CenterLabel("Wait, loading ...", _pleaseWaitLabelStyle, 0, 0, 0, 0);
            }
            else
            {
                // World bundles get a note instead of the message list.
                if(GetBundleType == BundleObjectType.DORRANIX_WORLD)
                {
                    GUIHelper.CenterLabel("The Bundle will be verified, after you will build it.", _pleaseWaitLabelStyle, 50, -100, 50, 0);
                }
                else
                {
                    // Message-list panel with a 10 px margin on each side and the dark background
                    // drawn behind it.
                    EditorGUILayout.BeginHorizontal(GUILayout.ExpandHeight(true));
                    GUILayout.Space(10);
                    Rect messagesListRect = EditorGUILayout.BeginVertical();
                    if (_messagesListBg != null)
                        GUI.DrawTexture(messagesListRect, _messagesListBg);

                    GUILayout.Space(4);

                    EditorGUILayout.BeginHorizontal(GUILayout.ExpandWidth(true), GUILayout.Height(25));

                    // The filter bar has three entries, ERROR shown as Errors, EXCEPTION shown as
                    // Warnings and INFO shown as Accepted. Each entry is an icon plus a label with
                    // that type's message count, and this variable is reused for each.
                    ValidationMessageType type = ValidationMessageType.ERROR;
                    //Start Error
                    GUILayout.Space(10);
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.BeginVertical(GUILayout.Width(10), GUILayout.Height(20));
                    GUILayout.FlexibleSpace();
                    Rect iconRect = EditorGUILayout.BeginHorizontal(GUILayout.Width(10), GUILayout.Height(10));
                    GUILayout.FlexibleSpace();
                    // The icon is coloured when the type is in the selected mask and grey
                    // otherwise. It is drawn with a corner radius of 5.
                    GUI.DrawTexture(iconRect, GetIconSortedBtn(type), ScaleMode.StretchToFill, true, 0, Color.white, 0, 5);
                    EditorGUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndVertical();
                    GUILayout.Label($"Errors ({_validator.GetCountMessageByType(type)})", GetSortButtonStyle(type));
                    EditorGUILayout.EndHorizontal();

                    // After EndHorizontal, GetLastRect is the whole entry's rectangle. A mouse
                    // press inside it is consumed so no other control also reacts, and the type is
                    // passed to SelectMsgGroup.
                    if (Event.current.type == EventType.MouseDown)
                    {
                        if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                        {
                            Event.current.Use();
                            _validator.SelectMsgGroup(type);
                        }
                    }
                    //End Error

                    GUILayout.Space(5);

                    //Start Warning
                    type = ValidationMessageType.EXCEPTION;
                    // Same entry layout as the errors entry, for EXCEPTION.
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.BeginVertical(GUILayout.Width(10), GUILayout.Height(20));
                    GUILayout.FlexibleSpace();
                    iconRect = EditorGUILayout.BeginHorizontal(GUILayout.Width(10), GUILayout.Height(10));
                    GUILayout.FlexibleSpace();
                    GUI.DrawTexture(iconRect, GetIconSortedBtn(type), ScaleMode.StretchToFill, true, 0, Color.white, 0, 5);
                    EditorGUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndVertical();
                    GUILayout.Label($"Warnings ({_validator.GetCountMessageByType(type)})", GetSortButtonStyle(type));
                    EditorGUILayout.EndHorizontal();

                    // Same click handling as above, for EXCEPTION.
                    if (Event.current.type == EventType.MouseDown)
                    {
                        if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                        {
                            Event.current.Use();
                            _validator.SelectMsgGroup(type);
                        }
                    }
                    GUILayout.Space(5);

                    //End Warning

                    //Start Accepted
                    type = ValidationMessageType.INFO;
                    // Same entry layout again, for INFO.
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.BeginVertical(GUILayout.Width(10), GUILayout.Height(20));
                    GUILayout.FlexibleSpace();
                    iconRect = EditorGUILayout.BeginHorizontal(GUILayout.Width(10), GUILayout.Height(10));
                    GUILayout.FlexibleSpace();
                    GUI.DrawTexture(iconRect, GetIconSortedBtn(type), ScaleMode.StretchToFill, true, 0, Color.white, 0, 5);
                    EditorGUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndVertical();
                    GUILayout.Label($"Accepted ({_validator.GetCountMessageByType(type)})", GetSortButtonStyle(type));
                    EditorGUILayout.EndHorizontal();

                    // Same click handling as above, for INFO.
                    if (Event.current.type == EventType.MouseDown)
                    {
                        if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                        {
                            Event.current.Use();
                            _validator.SelectMsgGroup(type);
                        }
                    }

                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                    //End Accepted

                    GUIStyle verticalScrollbar = GUI.skin.verticalScrollbar,
                            verticalScrollbarThumb = GUI.skin.verticalScrollbarThumb,
                            verticalScrollbarUpButton = new GUIStyle("verticalscrollbarupbutton"),
                            verticalScrollbarDownButton = new GUIStyle("verticalscrollbardownbutton");

                    // The skin's scrollbar styles are saved, then replaced with the thin custom
                    // ones, and the arrow buttons are removed. They are restored right after
                    // EndScrollView so the rest of this pass draws normal scrollbars.
                    GUI.skin.verticalScrollbar = _verticalScrollStyle;
                    GUI.skin.verticalScrollbarThumb = _verticalScrollThumbStyle;
                    GUI.skin.verticalScrollbarUpButton = null;
                    GUI.skin.verticalScrollbarDownButton = null;

                    // The returned offset is stored back in the field so the scroll position
                    // survives between passes.
                    _messageViewPos = EditorGUILayout.BeginScrollView(_messageViewPos, GUILayout.ExpandHeight(true));
                    EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true));

                    // The validator draws its own message rows inside the scroll view.
                    _validator.ShowMessages();

                    EditorGUILayout.EndVertical();
                    EditorGUILayout.EndScrollView();

                    // The restored up and down button styles are fresh copies looked up by name,
                    // not the objects that were in the skin before.
                    GUI.skin.verticalScrollbar = verticalScrollbar;
                    GUI.skin.verticalScrollbarThumb = verticalScrollbarThumb;
                    GUI.skin.verticalScrollbarUpButton = verticalScrollbarUpButton;
                    GUI.skin.verticalScrollbarDownButton = verticalScrollbarDownButton;

                    // When a message is selected, its full text is shown in a word-wrapped panel
                    // at least 150 px high under the list.
                    if (_validator.IsSelectedMsg)
                    {
                        GUILayout.Space(2);
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(4);
                        var rect = EditorGUILayout.BeginVertical(GUILayout.MinHeight(150), GUILayout.ExpandWidth(true));
                        // The detail background is drawn with a corner radius of 10.
                        GUI.DrawTexture(rect, _detailBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, 10);
                        GUIStyle cMsgStyle = new GUIStyle("label");
                        cMsgStyle.normal.textColor = Color.white;
                        cMsgStyle.fontSize = 11;
                        cMsgStyle.wordWrap = true;

                        GUILayout.Space(4);
                        // Reads the selected message's text, which is only done when IsSelectedMsg
                        // is true.
                        GUILayout.Label(_validator.GetSelectedMessage.Message, cMsgStyle);
                        GUILayout.Space(4);

                        EditorGUILayout.EndVertical();

                        GUILayout.Space(4);
                        EditorGUILayout.EndHorizontal();
                        GUILayout.Space(4);
                    }
                    EditorGUILayout.EndVertical();
                    GUILayout.Space(10);
                    EditorGUILayout.EndHorizontal();
                    GUILayout.Space(10);
                }
            }

            // Closes the outer group from the start of OnGUI.
            EditorGUILayout.EndVertical();
        }

        #endregion

        /// <summary>
        /// Draws the orange title band, the user's names and, except for world bundles, the model
        /// statistics and, for building items, the price.
        /// </summary>
        private void DrawHeader()
        {
            EditorGUILayout.BeginVertical(GUILayout.ExpandWidth(true), GUILayout.Height(40));
            // The band spans y = -20 to 38. Its top 20 px fall outside the window, so only its
            // lower rounded corners of radius 20 show.
            GUI.DrawTexture(new Rect(0, -20, 500, 58), _topBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, 20);

            GUILayout.FlexibleSpace();

            EditorGUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
            GUILayout.Space(10);
            GUILayout.Label(_buildAndUploadIcon, GUILayout.Height(30), GUILayout.Width(30));
            EditorGUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Build & Upload", _buildAndUploadLabelStyle);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();

            // Info block 150 px high, with flexible space centring the rows inside it.
            EditorGUILayout.BeginVertical(GUILayout.Height(150));
            GUILayout.FlexibleSpace();

            EditorGUILayout.BeginHorizontal();
            GUILayout.Label("Nick Name:", _infoLabelStyle, GUILayout.Width(120));
            // _currentUser is non-null here because IsCanDrawGUI checked it first.
            GUILayout.Label(_currentUser.NickName, _infoValueLabelStyle);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.Label("User Name:", _infoLabelStyle, GUILayout.Width(120));
            GUILayout.Label(_currentUser.UserName, _infoValueLabelStyle);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();

            // World bundles skip the model statistics entirely.
            if (GetBundleType != BundleObjectType.DORRANIX_WORLD)
            {
                EditorGUILayout.LabelField("Model general info:", _infoLabelStyle);

                EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.BeginHorizontal(GUILayout.Width(250));
                    GUILayout.Label("Model Size:", _infoLabelStyle, GUILayout.Width(120));
                    // The model rows read _modelInfo, which IsCanDrawGUI guarantees is non-null.
                    GUILayout.Label(GetModelSizeAlias, _infoValueLabelStyle);
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();

                    EditorGUILayout.BeginHorizontal(GUILayout.Width(250));
                    GUILayout.Label("Mesh Count:", _infoLabelStyle, GUILayout.Width(120));
                    GUILayout.Label(_modelInfo.MeshCount.ToString(), _infoValueLabelStyle);
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.BeginHorizontal(GUILayout.Width(250));
                    GUILayout.Label("Vertices Count:", _infoLabelStyle, GUILayout.Width(120));
                    GUILayout.Label(_modelInfo.VerticesCount.ToString(), _infoValueLabelStyle);
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();

                    EditorGUILayout.BeginHorizontal(GUILayout.Width(250));
                    GUILayout.Label("Triangles Count:", _infoLabelStyle, GUILayout.Width(120));
                    GUILayout.Label(_modelInfo.TrisCount.ToString(), _infoValueLabelStyle);
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndHorizontal();

                // Only building items have a price row, and the config is cast to
                // BuildingItemConfig for it.
                if ( GetBundleType == BundleObjectType.BUILDING_ITEM)
                {
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.BeginHorizontal(GUILayout.Width(250));
                    GUILayout.Label("Price Count:", _infoLabelStyle, GUILayout.Width(120));
                    var config = (GetBundleObject as BuildingItemConfig);
                    GUILayout.Label(config.CalculatedPriceConfig.TotalPrice.ToString(), _infoValueLabelStyle);
                    // Refreshes an open price window on every pass so it reflects the current
                    // calculated price.
                    _priceInfoWindow?.SetupPricingData(config.CalculatedPriceConfig);

                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                    var rectBtn = EditorGUILayout.BeginVertical(GUILayout.Height(18), GUILayout.Width(70));
                    GUILayout.FlexibleSpace();
                    // The click result is not needed, because the button's own callback opens the
                    // price window.
                    _priceInfoBtn.DrawButton(rectBtn);
                    EditorGUILayout.EndVertical();

                    EditorGUILayout.EndHorizontal();
                    GUILayout.Space(20);

                }

            }
            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();
        }
        /// <summary>
        /// SelectedMessages is tested as a bit mask. With ERROR and INFO selected, the Errors and
        /// Accepted labels are white and Warnings is grey.
        /// </summary>
        private GUIStyle GetSortButtonStyle(ValidationMessageType msgType)
        {
            return (_validator.SelectedMessages & msgType) == msgType ? _sortButtonSelectedStyle : _sortButtonDeselectedStyle;
        }
        /// <summary>
        /// Uses the same mask test as GetSortButtonStyle. It returns the validator's icon for that
        /// type, or the plain grey texture when the type is deselected.
        /// </summary>
        private Texture2D GetIconSortedBtn(ValidationMessageType msgType)
        {
            if ((_validator.SelectedMessages & msgType) == msgType) return _validator.GetMessageIconByType(msgType);
            else return _deselectSortButtonBg;
        }

        /// <summary>
        /// The checks run in order: Windows build support, a fresh validation that closes the
        /// window on failure, saving bundle data, player settings, and a connected wallet for world
        /// bundles. Only after all of them pass is the asynchronous SDK check started, and the
        /// build itself continues in VersionChecked.
        /// </summary>
        private void TryBuildAssetBundle()
        {
            if (!IsWindowsSupportInstalled()) return;

            _canBuild = _validator.CanBuild();
            if (!_canBuild)
            {
                Close();
                return;
            }
            SaveAssetBundleData();

            // When the player settings are wrong, they are changed and the window closes, so the
            // user has to press Build again.
            if (!ModelImportPostprocessor.IsCorrectPlayerSettings)
            {
                ModelImportPostprocessor.ModifyPlayerSettings();
                Close();
                return;
            }

            if (GetBundleType == BundleObjectType.DORRANIX_WORLD)
            {
                // World bundles need a non-empty wallet. Otherwise an error is logged and the
                // build stops with the window still open.
                string wallet = DataController.GetWallet;
                if (string.IsNullOrEmpty(wallet))
                {
                    Debug.LogError("You are not able to Build&Upload Asset Bundle of this type.\n" +
                        "Because your wallet is not connected to your RaldaVio account.");

                    return;
                }
            }
            _updateSDK?.CheckUpdateSDK();
        }

        /// <summary>
        /// Opens the price window through WindowGenerator and fills it with the building item's
        /// calculated price. A non-price window result leaves the field null and stops here.
        /// </summary>
        private void OpenPriceInfoWindow()
        {
            _priceInfoWindow = WindowGenerator.GenerateWindow(WindowType.PRICE_INFO)  as PriceInfoWindow;
            if (_priceInfoWindow == null) return;
            // The window is opened from a button drawn only for building items, so the config is
            // cast to BuildingItemConfig.
            var config = (GetBundleObject as BuildingItemConfig);
            _priceInfoWindow.SetupPricingData(config.CalculatedPriceConfig);
        }

        /// <summary>
        /// Uses reflection on UnityEditor's internal ModuleManager. It turns StandaloneWindows64
        /// into that class's target string, then asks whether platform support for that string is
        /// loaded. When it is not, it logs a message and returns false.
        /// </summary>
        private bool IsWindowsSupportInstalled()
        {
            var moduleManager = System.Type.GetType("UnityEditor.Modules.ModuleManager,UnityEditor.dll");
            var isPlatformSupportLoaded = moduleManager.GetMethod("IsPlatformSupportLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var getTargetStringFromBuildTarget = moduleManager.GetMethod("GetTargetStringFromBuildTarget", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            if ((bool)isPlatformSupportLoaded.Invoke(null, new object[] { (string)getTargetStringFromBuildTarget.Invoke(null, new object[] { BuildTarget.StandaloneWindows64 }) }))
                return true;

            Debug.Log("Windows build support is not installed, you need to install it for this unity version.");
            return false;
        }

        /// <summary>
        /// Handles the SDK check result. An outdated SDK logs an error and opens the update window.
        /// Otherwise it prepares the output directory, stamps the SDK version on the config,
        /// prepares its components, marks it as mintable and builds the bundle map for its type.
        /// </summary>
        private void VersionChecked(bool isActual)
        {
            if (!isActual)
            {
                Debug.LogError("Please update SDK first!!");
                Menu.GetCheckUpdate();
                return;
            }

            if (GetBundleObject == null) return;

            // Called with true here, before building. CreateAssetBundleZip calls it with false
            // once the encrypted file is saved.
            BuildAndUploadHelper.PrepareDirectory(true);

            GetBundleObject.VersionSDK = DataController.CURRENT_VERSION_SDK;
            GetBundleObject.PrepareComponentsForBuild();
            GetBundleObject.IsCanMint = true;

            // Types not listed in the switch leave this map empty.
            AssetBundleBuild[] assetBundleBuildMap = new AssetBundleBuild[0];
            switch (GetBundleType)
            {
                case BundleObjectType.AVATAR:
                case BundleObjectType.BUILDING_ITEM:
                case BundleObjectType.INVENTORY_OBJECT:

                    // For an object named Chair the prefab path is PathToPrefab + "/Chair.prefab".
                    string prefabPath = BuildAndUploadHelper.PathToPrefab + "/" + _selectedObject.name + ".prefab";
                    // Overrides are applied only to prefab instance roots that are not model
                    // prefabs, so the saved asset includes the instance's changes. Model prefabs
                    // are imported assets and are left as they are.
                    if (PrefabUtility.IsAnyPrefabInstanceRoot(_selectedObject) &&
                        !PrefabUtility.IsPartOfModelPrefab(_selectedObject))
                    {
                        PrefabUtility.ApplyPrefabInstance(_selectedObject, InteractionMode.AutomatedAction);
                    }

                    PrefabUtility.SaveAsPrefabAsset(_selectedObject, prefabPath);

                    // The dependency list includes the prefab itself. Everything goes into a
                    // single bundle named bundle.unity3d.
                    List<string> assetDepPath = GetDepForAsset(prefabPath);
                    assetBundleBuildMap = new AssetBundleBuild[1];
                    assetBundleBuildMap[0].assetBundleName = "bundle.unity3d";
                    assetBundleBuildMap[0].assetNames = assetDepPath.ToArray();

                    break;
                case BundleObjectType.DORRANIX_WORLD:

                    // The active scene is saved as a copy at WorldAssetScenePath. The refreshes
                    // around the save let the asset database pick up the new file before its
                    // dependencies are read.
                    Scene currentScene = SceneManager.GetActiveScene();

                    AssetDatabase.Refresh();
                    EditorSceneManager.SaveScene(currentScene, BuildAndUploadHelper.WorldAssetScenePath, true);
                    AssetDatabase.Refresh();
                    List<string> assetWorldDepPath = GetDepForAsset(BuildAndUploadHelper.WorldAssetScenePath);

                    // The scene cannot share a bundle with other assets, and GetDepForAsset drops
                    // .unity files. So the scene gets its own bundle, scene.unity3d, and its
                    // dependencies go into bundle.unity3d.
                    assetBundleBuildMap = new AssetBundleBuild[2];

                    assetBundleBuildMap[0].assetBundleName = "bundle.unity3d";
                    assetBundleBuildMap[0].assetNames = assetWorldDepPath.ToArray();

                    assetBundleBuildMap[1].assetBundleName = "scene.unity3d";
                    assetBundleBuildMap[1].assetNames = new string[] { BuildAndUploadHelper.WorldAssetScenePath };
                    break;
            }

            CreateAssetBundle(assetBundleBuildMap);
        }

        #region Create Asset Bundle

        /// <summary>
        /// Collects the recursive dependencies of an asset, keeping their order. It skips scripts,
        /// DLLs, any file named SSIcon.png, scenes and duplicates. Each path is made absolute by
        /// cutting dataPath at its last "Assets", so "/proj/Assets" plus "Assets/Models/a.fbx"
        /// gives "/proj/Assets/Models/a.fbx".
        /// </summary>
        private List<string> GetDepForAsset(string assetName)
        {
            List<string> result = new List<string>();
            List<string> dep = AssetDatabase.GetDependencies(assetName, true).ToList();

            foreach (var d in dep)
            {
                FileInfo f = new FileInfo(Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("Assets")) + d);

                if (f.Extension == ".cs" || f.Name == "SSIcon.png" || f.Extension == ".dll")
                {
                    continue;
                }

                if (f.Extension == ".unity")
                {
                    continue;
                }

                if (result.Contains(d))
                {
                    continue;
                }

                result.Add(d);

            }

            return result;
        }
        /// <summary>
        /// Clears the resources folder, then zips the whole asset bundle output folder at best
        /// compression. It then encrypts the zip into PathToBundle with a key built from the user
        /// ID and the bundle type that SaveAssetBundleData stored.
        /// </summary>
        private void CreateAssetBundleZip()
        {
            BuildAndUploadHelper.ClearResourcesFolder();

            using (ZipFile zip = new ZipFile(BuildAndUploadHelper.PathToBundleZip, Encoding.ASCII))
            {
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                zip.AddDirectory(BuildAndUploadHelper.PathToAssetBundleFolder);
                zip.Save();
            }

            var aes = new AESHelper();
            var encryptor = new AESCryptoTransform(DataController.GetUserID + PlayerPrefs.GetInt(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.BUNDLE_TYPE_KEY)));

            WindowGenerator.SetPlaymodeByUploadWindowState(true);
            // The completion callback is passed to UnityMainThreadDispatcher so that the
            // PlayerPrefs, AssetDatabase and EditorApplication calls run on the main thread. If
            // Instance is null, none of these completion steps run.
            aes.EncryptFile(BuildAndUploadHelper.PathToBundle, BuildAndUploadHelper.PathToBundleZip, encryptor, (pathToSavedBundleFile) =>
            {
                UnityMainThreadDispatcher.Instance?.Enqueue(() =>
                {
                    Debug.Log("File saved successfully at path [" + pathToSavedBundleFile + "]!!!");
                    // Stores the MD5 hash of the encrypted file, not of the zip.
                    PlayerPrefs.SetString(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.ASSET_BUNDLE_MD5_HASH), MD5Helper.GetFileHash(pathToSavedBundleFile));

                    BuildAndUploadHelper.PrepareDirectory(false);

                    AssetDatabase.Refresh();
                    GenerateUploadView();
                    CloseWindow();
                    // Play mode is entered last, after the upload view is in the scene and this
                    // window is closed.
                    EditorApplication.isPlaying = true;
                });
            },null);
        }

        /// <summary>
        /// Instantiates the upload view prefab from editor resources, renames it and places it at
        /// (0, 1, 100). It logs an error when the prefab cannot be loaded.
        /// </summary>
        private void GenerateUploadView()
        {
            var viewPrefab = EditorGUIUtility.Load("UploadBundleView.prefab");
            if (viewPrefab != null)
            {
                var viewObject = (GameObject)UnityEngine.Object.Instantiate(viewPrefab);
                viewObject.name = "Upload View UI [AUTO GENERATED]";
                viewObject.transform.position = new Vector3(0, 1, 100);
            }
            else
            {
                Debug.LogError("Error uplaod. Message : 19");
            }
        }

        /// <summary>
        /// Builds the mapped bundles for StandaloneWindows64 into the output folder. A null
        /// manifest means the build failed, so the method logs an error and never zips or uploads.
        /// </summary>
        private void CreateAssetBundle(UnityEditor.AssetBundleBuild[] buildMap)
        {
            AssetBundleManifest manifest = BuildPipeline.BuildAssetBundles(BuildAndUploadHelper.PathToAssetBundleFolder, buildMap, BuildAssetBundleOptions.None, BuildTarget.StandaloneWindows64);
            if (manifest == null)
            {
                Debug.LogError("Asset Bundle build failed!!");
                return;
            }

            CreateAssetBundleZip();
        }



        #endregion

    }
}
