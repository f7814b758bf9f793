/*
 * Draws an editor start window with a cover image, a row of link buttons, a login or logged-in
 * panel, a scrolling list of release notes and a footer with a show-at-startup toggle and the SDK
 * version. OnEnable calls Init, which loads fonts and textures and caches the user from
 * DataController when LoginController reports a session. Every OnGUI pass then rebuilds the styles
 * from those assets and creates or reinitialises the buttons before laying out the window. The
 * button callbacks run Login and Logout, which go through LoginController. The remember-me and
 * show-at-startup flags are read from and written to DataController directly on each pass.
 */
using System;
using System.Linq;
using RaldaVio.SDK.CustomElement;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.DTO;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    /// <summary>
    /// Overrides the Window hooks and calls the base OnEnable and OnGUI before doing its own work
    /// in each.
    /// </summary>
    public class SplashScreenWindow : Window
    {

        #region Fields

        /// <summary>
        /// These are real starting values, not placeholders. If the user never edits the fields,
        /// Login's empty check passes and these strings are sent as the credentials.
        /// </summary>
        private string _userName = "UserName";
        private string _password = "Password";

        private Texture _logoImage;

        /// <summary>
        /// _mainBg, _loginBg and _patchNotesBg are solid-colour textures built in Init. The other
        /// textures are loaded from resource files there.
        /// </summary>
        private Texture2D  _mainBg;
        private Texture2D _loginBg;
        private Texture2D _patchNotesBg;
        private Texture2D _verticalScrollBg;
        private Texture2D _verticalScrollThumbBg;
        private Texture2D _textFieldNormalBg;
        private Texture2D _textFieldFocusedBg;
        private Texture2D _toggleNormalBg;
        private Texture2D _toggleFocusedBg;

        /// <summary>
        /// Rebuilt from scratch on every OnGUI pass by InitStyles, so edits made to them elsewhere
        /// would not last past one pass.
        /// </summary>
        private GUIStyle _welcomeLabelStyle;
        private GUIStyle _normalLabelStyle;
        private GUIStyle _buttonLabelStyle;
        private GUIStyle _rememberMeLabelStyle;
        private GUIStyle _showAtStartUpLabelStyle;
        private GUIStyle _currentVersionStyle;
        private GUIStyle _patchNotesLabelStyle;
        private GUIStyle _patchNotesTextLabelStyle;
        private GUIStyle _bottomLabelStyle;
        
        private GUIStyle _verticalScrollStyle;
        private GUIStyle _verticalScrollThumbStyle;
        private GUIStyle _loginFieldsStyle;
        private GUIStyle _toggleStyle;
        
        /// <summary>
        /// Loaded in Init and read by InitStyles and InitButtons, so Init has to run before the
        /// first OnGUI pass for the styles to pick up these fonts.
        /// </summary>
        private Font _sony_Sketch;
        private Font _sourceSansPro_Regular;
        
        /// <summary>
        /// Current offset of the patch notes scroll view. OnGUI feeds it back into BeginScrollView
        /// each pass so the position persists between repaints.
        /// </summary>
        private Vector2 _patchNotesScroll;

        /// <summary>
        /// Created lazily in InitButtons on the first OnGUI pass. On later passes they are kept and
        /// only reinitialised.
        /// </summary>
        private RadialButton _sdkDocBtn;
        private RadialButton _dorranixWebBtn;
        private RadialButton _helpBtn;
        private RadialButton _examplesBtn;
        private RadialButton _loginBtn;
        private RadialButton _logoutBtn;

        /// <summary>
        /// Shown in the logged-in panel. It is set either by Init from DataController or by the
        /// Login callback, and OnGUI reads NickName from it whenever LoginController.IsLoggedIn is
        /// true.
        /// </summary>
        private UserInfoDTO _currentUser;

        #endregion

        #region Behaviour Functions

        /// <summary>
        /// Runs the base setup first, then loads this window's assets and session state.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();

            Init();
        }

        #endregion

        #region Init Functions

        /// <summary>
        /// Loads assets and restores the session view; OnEnable calls it each time the window is
        /// enabled.
        /// </summary>
        public override void Init()
        {
            // The user is copied only while a session exists; otherwise _currentUser keeps
            // whatever value it already had.
            if (LoginController.IsLoggedIn)
                _currentUser = DataController.User;

            // Resets the scroll so the release notes start at the top each time the window is
            // enabled.
            _patchNotesScroll = Vector2.zero;

            // EditorGUIUtility.Load resolves these paths against the editor resource folder. Each
            // cast assumes the asset at that path is of the cast type.
            _logoImage = (Texture) EditorGUIUtility.Load("SDKCover.png");
            _sony_Sketch = (Font) EditorGUIUtility.Load("Fonts/Sony_Sketch.ttf");
            _sourceSansPro_Regular = (Font) EditorGUIUtility.Load("Fonts/SourceSansPro-Regular.ttf");
            _textFieldNormalBg = (Texture2D) EditorGUIUtility.Load("TextField_Normal.png");
            _textFieldFocusedBg = (Texture2D) EditorGUIUtility.Load("TextField_Focused.png");
            _toggleNormalBg = (Texture2D) EditorGUIUtility.Load("Checkmark_Normal.png");
            _toggleFocusedBg = (Texture2D) EditorGUIUtility.Load("Checkmark_Focused.png");
            _verticalScrollBg = (Texture2D) EditorGUIUtility.Load("ProgressBar_Container.png");
            _verticalScrollThumbBg = (Texture2D) EditorGUIUtility.Load("ProgressBar_Indicator.png");

            // Builds single-colour textures through GUIHelper; they are later stretched over the
            // window, the login panel and the notes panel.
            _mainBg = GUIHelper.GetTextureWithColor(new Color32(18, 24, 31, 255));
            _loginBg = GUIHelper.GetTextureWithColor(new Color32(64, 69, 74, 255));
            _patchNotesBg = GUIHelper.GetTextureWithColor(Color.black);
        }

        /// <summary>
        /// Builds new GUIStyle objects on every call. GUIStyle(string) looks the name up in the
        /// current GUI skin, which is why OnGUI runs this rather than Init.
        /// </summary>
        public override void InitStyles()
        {
            _welcomeLabelStyle = new GUIStyle("label");
            _welcomeLabelStyle.normal.textColor = Color.white;
            _welcomeLabelStyle.alignment = TextAnchor.MiddleCenter;
            _welcomeLabelStyle.fontSize = 22;
            _welcomeLabelStyle.font = _sourceSansPro_Regular;
            
            _normalLabelStyle = new GUIStyle("label");
            _normalLabelStyle.normal.textColor = Color.white;
            _normalLabelStyle.alignment = TextAnchor.MiddleCenter;
            _normalLabelStyle.fontSize = 12;
            _normalLabelStyle.font = _sourceSansPro_Regular;

            // Link-like style for the "create a New Account" button: cyan text on the login panel
            // colour, turning blue while pressed.
            _buttonLabelStyle = new GUIStyle("label");
            _buttonLabelStyle.normal.background = _loginBg;
            _buttonLabelStyle.normal.textColor = Color.cyan;
            _buttonLabelStyle.active.background = _loginBg;
            _buttonLabelStyle.active.textColor = Color.blue;
            _buttonLabelStyle.alignment = TextAnchor.MiddleCenter;
            _buttonLabelStyle.fontStyle = FontStyle.Italic;

            _patchNotesLabelStyle = new GUIStyle("label");
            _patchNotesLabelStyle.normal.textColor = Color.white;
            _patchNotesLabelStyle.fontSize = 14;
            _patchNotesLabelStyle.fontStyle = FontStyle.Bold;
            _patchNotesLabelStyle.font = _sourceSansPro_Regular;
            
            // Word wrap lets long release-note lines fold to the width of the scroll view instead
            // of widening it.
            _patchNotesTextLabelStyle = new GUIStyle("label");
            _patchNotesTextLabelStyle.normal.textColor = Color.white;
            _patchNotesTextLabelStyle.fontSize = 12;
            _patchNotesTextLabelStyle.fontStyle = FontStyle.Normal;
            _patchNotesTextLabelStyle.font = _sourceSansPro_Regular;
            _patchNotesTextLabelStyle.wordWrap = true;

            _rememberMeLabelStyle = new GUIStyle("label");
            _rememberMeLabelStyle.normal.textColor = Color.white;
            _rememberMeLabelStyle.fontSize = 9;
            _rememberMeLabelStyle.fontStyle = FontStyle.Bold;
            _rememberMeLabelStyle.alignment = TextAnchor.MiddleLeft;

            _showAtStartUpLabelStyle = new GUIStyle("label");
            _showAtStartUpLabelStyle.normal.textColor = Color.white;
            _showAtStartUpLabelStyle.fontSize = 13;
            _showAtStartUpLabelStyle.fontStyle = FontStyle.Normal;
            _showAtStartUpLabelStyle.alignment = TextAnchor.MiddleLeft;
            _showAtStartUpLabelStyle.font = _sourceSansPro_Regular;

            // The copy constructor keeps the font, size and colour of the startup label; only the
            // alignment changes, so the version text sits at the right end of the footer row.
            _currentVersionStyle = new GUIStyle(_showAtStartUpLabelStyle);
            _currentVersionStyle.alignment = TextAnchor.MiddleRight;

            // Thin 6-pixel scrollbar styles. They are swapped into GUI.skin only around the patch
            // notes scroll view in OnGUI.
            _verticalScrollStyle = new GUIStyle("verticalscrollbar");
            _verticalScrollStyle.normal.background = _verticalScrollBg;
            _verticalScrollStyle.fixedWidth = 6f;
            _verticalScrollThumbStyle = new GUIStyle("verticalscrollbarthumb");
            _verticalScrollThumbStyle.normal.background = _verticalScrollThumbBg;
            _verticalScrollThumbStyle.fixedWidth = 6f;
            
            // contentOffset moves the typed text 5 pixels in from the left edge of the field
            // background.
            _loginFieldsStyle = new GUIStyle("textfield");
            _loginFieldsStyle.normal.background = _textFieldNormalBg;
            _loginFieldsStyle.normal.textColor = Color.gray;
            _loginFieldsStyle.focused.background = _textFieldFocusedBg;
            _loginFieldsStyle.focused.textColor = Color.gray;
            _loginFieldsStyle.alignment = TextAnchor.MiddleLeft;
            _loginFieldsStyle.fontStyle = FontStyle.Normal;
            _loginFieldsStyle.fontSize = 12;
            _loginFieldsStyle.font = _sourceSansPro_Regular;
            _loginFieldsStyle.contentOffset = new Vector2(5, 0);

            // Each "on" state uses the focused checkmark texture and each plain state uses the
            // normal one. A ticked box therefore looks the same whether hovered, pressed or
            // focused, and so does an unticked one.
            _toggleStyle = new GUIStyle("toggle");
            _toggleStyle.normal.background = _toggleNormalBg;
            _toggleStyle.onNormal.background = _toggleFocusedBg;

            _toggleStyle.hover.background = _toggleNormalBg;
            _toggleStyle.onHover.background = _toggleFocusedBg;
            
            _toggleStyle.active.background = _toggleNormalBg;
            _toggleStyle.onActive.background = _toggleFocusedBg;
            
            _toggleStyle.onFocused.background = _toggleFocusedBg;
            _toggleStyle.focused.background = _toggleNormalBg;
        }

        /// <summary>
        /// Builds local text styles on each call. Each button is created on the first call and only
        /// has Init called on later ones, so its click callback is fixed at creation.
        /// </summary>
        public override void InitButtons()
        {
            GUIStyle buttonText = new GUIStyle("label");
            buttonText.fontSize = 13;
            buttonText.alignment = TextAnchor.MiddleCenter;
            buttonText.normal.textColor = Color.black;
            buttonText.font = _sourceSansPro_Regular;

            // The hover variant copies the base style and only switches the text to white.
            GUIStyle buttonTextHover = new GUIStyle(buttonText);
            buttonTextHover.normal.textColor = Color.white;

            // The login and logout buttons share the same colours but use the sketch font at a
            // larger size.
            GUIStyle buttonLogin = new GUIStyle(buttonText);
            buttonLogin.font = _sony_Sketch;
            buttonLogin.fontSize = 18;
            
            GUIStyle buttonLoginHover = new GUIStyle(buttonLogin); 
            buttonLoginHover.normal.textColor = Color.white;
            
            if (_sdkDocBtn == null)
            {
                // The callback passes index 0 to OpenLinkInBrowser. Each button's index must match
                // a case in that switch for it to open anything.
                _sdkDocBtn = new RadialButton("SDK Documents", 5,
                    new RadialButtonStyle(Color.white, new Color32(30, 120, 180, 255),buttonText,  buttonTextHover),
                    (() =>
                    {
                        OpenLinkInBrowser(0);
                    }));
            }
            else
            {
                _sdkDocBtn?.Init();
            }
            
            if (_dorranixWebBtn == null)
            {
                // Passes index 1, the case that opens the site root.
                _dorranixWebBtn = new RadialButton("Dorranix Website", 5,
                    new RadialButtonStyle(Color.white, new Color32(30, 120, 180, 255),buttonText,  buttonTextHover),
                    (() =>
                    {
                        OpenLinkInBrowser(1);
                    }));
            }
            else
            {
                _dorranixWebBtn?.Init();
            }
            
            if (_helpBtn == null)
            {
                // Passes index 2 to OpenLinkInBrowser.
                _helpBtn = new RadialButton("Help", 5,
                    new RadialButtonStyle(Color.white, new Color32(30, 120, 180, 255),buttonText,  buttonTextHover),
                    (() =>
                    {
                        OpenLinkInBrowser(2);
                    }));
            }
            else
            {
                _helpBtn?.Init();
            }
            
            if (_examplesBtn == null)
            {
                // Passes index 3 to OpenLinkInBrowser.
                _examplesBtn = new RadialButton("Examples", 5,
                    new RadialButtonStyle(Color.white, new Color32(30, 120, 180, 255),buttonText,  buttonTextHover),
                    (() =>
                    {
                        OpenLinkInBrowser(3);
                    }));
            }
            else
            {
                _examplesBtn?.Init();
            }
            
            if (_loginBtn == null)
            {
                // Runs Login with whatever is in the username and password fields when clicked.
                _loginBtn = new RadialButton("Login", 5,
                    new RadialButtonStyle(Color.white, new Color32(30, 120, 180, 255),buttonLogin,  buttonLoginHover),
                    (() =>
                    {
                        Login();
                    }));
            }
            else
            {
                _loginBtn?.Init();
            }
            
            if (_logoutBtn == null)
            {
                // Runs Logout, which ends the session and clears the fields depending on the
                // remember-me flag.
                _logoutBtn = new RadialButton("Log Out", 5,
                    new RadialButtonStyle(Color.white, new Color32(30, 120, 180, 255),buttonLogin,  buttonLoginHover),
                    (() =>
                    {
                        Logout();
                    }));
            }
            else
            {
                _logoutBtn?.Init();
            }
        }

        #endregion

        #region Render

        /// <summary>
        /// Runs in this order: base pass, styles, buttons, then layout, because the layout reads
        /// the styles and buttons built just before it. Every Begin call below is paired with its
        /// End in the same pass, as IMGUI layout requires.
        /// </summary>
        public override void OnGUI()
        {
            base.OnGUI();
            
            InitStyles();
            InitButtons();

            // The outer group fills the window. Its rect is painted first, so every control drawn
            // afterwards appears on top of the background.
            Rect background = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            {

                if (_mainBg != null)
                    GUI.DrawTexture(background, _mainBg, ScaleMode.StretchToFill);
                
                // A 250-pixel strip for the cover image. The flexible space gives the group
                // content so it takes its height, and ScaleToFit keeps the image's aspect ratio
                // inside it.
                Rect imageHolder = EditorGUILayout.BeginVertical(GUILayout.Height(250), GUILayout.ExpandWidth(true));
                {
                    GUILayout.FlexibleSpace();
                    GUI.DrawTexture(imageHolder, _logoImage, ScaleMode.ScaleToFit);
                }
                EditorGUILayout.EndVertical();
                GUILayout.Space(5);
                
                EditorGUILayout.BeginHorizontal();
                {
                    GUILayout.Space(10);
                    // Row of link buttons, 25 pixels tall with 10-pixel gaps. Each button draws
                    // itself into the rect returned by its own vertical group.
                    EditorGUILayout.BeginHorizontal(GUILayout.Height(25));
                    {
                        Rect sdkDocBtnHolder = EditorGUILayout.BeginVertical(GUILayout.Height(25));
                        {
                            GUILayout.FlexibleSpace();
                            _sdkDocBtn?.DrawButton(sdkDocBtnHolder);
                        }
                        EditorGUILayout.EndVertical();
                        GUILayout.Space(10);
                        
                        Rect dorranixWebBtnHolder = EditorGUILayout.BeginVertical(GUILayout.Height(25));
                        {
                            GUILayout.FlexibleSpace();
                            _dorranixWebBtn?.DrawButton(dorranixWebBtnHolder);
                        }
                        EditorGUILayout.EndVertical();
                        GUILayout.Space(10);
                        
                        Rect helpBtnHolder = EditorGUILayout.BeginVertical(GUILayout.Height(25));
                        {
                            GUILayout.FlexibleSpace();
                            _helpBtn?.DrawButton(helpBtnHolder);
                        }
                        EditorGUILayout.EndVertical();
                        GUILayout.Space(10);
                        
                        // Unlike the other three holders, this one has no height option, so its
                        // height comes from the 25-pixel row around it.
                        Rect examplesBtnHolder = EditorGUILayout.BeginVertical();
                        {
                            GUILayout.FlexibleSpace();
                            _examplesBtn?.DrawButton(examplesBtnHolder);
                        }
                        EditorGUILayout.EndVertical();
                    }
                    EditorGUILayout.EndHorizontal();
                    GUILayout.Space(10);
                }
                EditorGUILayout.EndHorizontal();
                GUILayout.Space(5);
                
                EditorGUILayout.BeginHorizontal();
                {
                    GUILayout.Space(10);
                    
                    // The panel is 150 pixels tall when logged in and 200 when showing the sign-in
                    // form.
                    Rect loginHolder = EditorGUILayout.BeginHorizontal(GUILayout.Height( LoginController.IsLoggedIn ? 150 : 200), GUILayout.ExpandWidth(true));
                    {
                        // This overload draws the panel background with rounded corners of radius
                        // 15 and no border.
                        if (_loginBg != null)
                            GUI.DrawTexture(loginHolder, _loginBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, 15);

                        // Together with the flexible space after the if/else, this centres the
                        // chosen column horizontally in the panel.
                        GUILayout.FlexibleSpace();
                        
                        if (LoginController.IsLoggedIn)
                        {
                            EditorGUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                            GUILayout.FlexibleSpace();
                            GUILayout.Label("Welcome!", _welcomeLabelStyle);
                            GUILayout.FlexibleSpace();
                            // Dereferences _currentUser without a check, so it depends on Init or
                            // the Login callback having set it while the session is active.
                            GUILayout.Label($"You are logged in as {_currentUser.NickName} user.", _normalLabelStyle);
                            GUILayout.Label("To change account click log out button.", _normalLabelStyle);
                            GUILayout.FlexibleSpace();
                            // MaxWidth keeps the logout button at most 200 pixels wide; the button
                            // draws into this group's rect.
                            Rect buttonHolder = EditorGUILayout.BeginVertical(GUILayout.Height(30), GUILayout.MaxWidth(200));
                            {
                                GUILayout.FlexibleSpace();
                                _logoutBtn?.DrawButton(buttonHolder);
                            }
                            EditorGUILayout.EndVertical();
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.EndVertical();
                        }
                        else
                        {
                            // Fixed 200-pixel column holding the sign-in form.
                            EditorGUILayout.BeginVertical(GUILayout.Width(200));
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.BeginVertical();
                            GUILayout.Label("Welcome!", _welcomeLabelStyle);
                            EditorGUILayout.BeginHorizontal();
                            GUILayout.FlexibleSpace();
                            GUILayout.Label("Sign in or", _normalLabelStyle);
                            if (GUILayout.Button("create a New Account", _buttonLabelStyle))
                            {
                                CreateNewAcc();
                            }
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.EndHorizontal();
                            EditorGUILayout.EndVertical();
                            GUILayout.FlexibleSpace();
                            // The field returns the edited text each pass, and storing it back in
                            // _userName is what keeps typed input between repaints.
                            _userName = EditorGUILayout.TextField(_userName, _loginFieldsStyle,GUILayout.Height(30));
                            GUILayout.FlexibleSpace();
                            // Same storage pattern as the username, with the characters masked on
                            // screen.
                            _password = EditorGUILayout.PasswordField(_password, _loginFieldsStyle,GUILayout.Height(30));
                            GUILayout.Space(5);
                            EditorGUILayout.BeginHorizontal();
                            // Writes straight into DataController.RememberMe on every pass. The
                            // toggle's own label is empty, and the visible label is drawn beside
                            // it.
                            DataController.RememberMe = EditorGUILayout.Toggle("", DataController.RememberMe, _toggleStyle, GUILayout.Height(16), GUILayout.Width(16));
                            EditorGUILayout.BeginVertical();
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.LabelField("Remember Me", _rememberMeLabelStyle, GUILayout.Width(100));
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.EndVertical();
                            EditorGUILayout.EndHorizontal();
                            Rect buttonHolder = EditorGUILayout.BeginVertical(GUILayout.Height(30), GUILayout.MaxWidth(200));
                            {
                                GUILayout.FlexibleSpace();
                                _loginBtn?.DrawButton(buttonHolder);
                            }
                            EditorGUILayout.EndVertical();
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.EndVertical();
                        }

                        GUILayout.FlexibleSpace();
                        
                    }
                    EditorGUILayout.EndHorizontal();
                    
                    GUILayout.Space(10);
                }
                EditorGUILayout.EndHorizontal();
                GUILayout.Space(5);
                
                EditorGUILayout.BeginHorizontal();
                {
                    GUILayout.Space(10);

                    // The notes panel expands to take all height left over after the sections
                    // above it.
                    Rect patchHolder = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true));
                    {
                        
                        if (_patchNotesBg != null)
                            GUI.DrawTexture(patchHolder, _patchNotesBg);
                        
                        EditorGUILayout.LabelField("Patch Notes", _patchNotesLabelStyle);

                        // Saves the skin's scrollbar styles before replacing them, because
                        // GUI.skin is shared by all later controls in the pass and would otherwise
                        // keep the thin bars.
                        var vScrollBar = GUI.skin.verticalScrollbar;
                        var vScrollBarThumb = GUI.skin.verticalScrollbarThumb;
                        var vScrollBtnUp = new GUIStyle("verticalscrollbarupbutton");
                        var vScrollBtnDown = new GUIStyle("verticalscrollbardownbutton");

                        GUI.skin.verticalScrollbar = _verticalScrollStyle;
                        GUI.skin.verticalScrollbarThumb = _verticalScrollThumbStyle;
                        // Clears the arrow button styles only for the duration of this scroll
                        // view.
                        GUI.skin.verticalScrollbarUpButton = null;
                        GUI.skin.verticalScrollbarDownButton = null;
                        
                        _patchNotesScroll = EditorGUILayout.BeginScrollView(_patchNotesScroll, GUILayout.ExpandHeight(true));
                        // Disabling the group makes the text area read-only while it can still be
                        // scrolled.
                        EditorGUI.BeginDisabledGroup(true);
                        
                        // Joins the entries with the platform newline. Each empty string becomes a
                        // blank line separating headings from their items.
                        EditorGUILayout.TextArea(string.Join(Environment.NewLine, "This is RaldaVio Unity SDK. Upload full body avatars into Dorranix. We currently support these set of features:","", "User is allowed to log in to existing Dorranix account (and see uploaded/existing content)",
                            "", "What is new in 0.2.8 version:", "", "- Height validation for Avatar.",
                            "", "What is new in 0.2.9 version:", "", "- Adjust height validation to non default regional formats.",
                            "", "What is new in 0.3.0 version:", "", "  Avatar Config:", "", "- Add Camera view position field.", "", "  Building Item Config (beta version):",
                            "", "- You can upload items from SDK for using them in PC client. Item price depends from them complexity.", "", "Structure improvments and minor fixes.",
                            "","What is new in 0.3.1 version:","", "- Correcting components list for building items",
                            "","What is new in 0.3.2 version:","", "- Setup LOD object for building item.", "- Setup door interaction for building item.", "- Localizations fixes.",
                            "","What is new in 0.3.3 version:","", "  Building item config:", "- Sitting interaction." ,"- Logic for setup multiple interactions (you can add more than one " +
                                                               " door and sitting interaction on the same item).", "","  World item config:", "- You can upload world items from SDK.",
                            "","What is new in 0.3.4 version:", "", "- Fixes and improvements.",
                            "","What is new in 0.3.5 version:", "", "- Fixes and improvements.",
                            "","What is new in 0.3.6 version:","", "- Change logic of downloading assets in Manage Uploaded Content.", "- Add possibility to change animation type of avatars to Generic.", "- Remove 3rd-party assets.", "- Fixes and improvements.",
                            "","What is new in 0.3.7 version:","", "- Shader validation for building item.", "- Minor changes.",
                            "","What is new in 0.3.8 version:", "","  Building item config:", "- Changes in price validation.",
                            "","What is new in 0.3.9 version:", "","  World item config:", "- Fix 360 preview.", "", "  Changes in updating system.",
                            "","What is new in 0.4.0 version:","","  Building item config:", "- New validation mode for uploading 4k textures (beta version).", "- Panel with detailed info about pricing.",
                            "", "  World item config:","- MainCamera tag validation.", "- Terrain layer validation.",
                            "","What is new in 0.4.1 version:","","  World item config:","- fix wrong check on uploaded size bundle.",
                            "","What is new in 0.4.2 version:","","  World item config:","- change method for detecting bundle size.",
                            "","What is new in 0.4.3 version:","","- Changes in text component for World preview.",
                            "","What is new in 0.4.4 version:","","- Changes in client-server logic.",
                            "","What is new in 0.4.5 version:","","  World item config:","- fix in applying World name to preview.",
                            "","What is new in 0.4.6 version:","","- Changes in client-server logic.",
                            "","What is new in 0.4.7 version:","","- Changes in client-server logic.",
                            "","What is new in 0.4.8 version:","","- Changes in client-server logic.",
                            "","What is new in 0.4.9 version:","","- Support for new tokens for World items.",
                            "","What is new in 0.5.0 version:","","- Add validation for bundles count.",
                            "","What is new in 0.5.1 version:","","  World item config:","- Ability for replacing existing bundle with the same World size.",
                            "","What is new in 0.5.2 version:","","  Avatar item config:","- Changes in enum logic.",
                            "","What is new in 0.5.3 version:","","- Minor changes for opensea logic.")
                            ,_patchNotesTextLabelStyle);
                        
                        // Closed in the reverse order of opening: the disabled group first, then
                        // the scroll view.
                        EditorGUI.EndDisabledGroup();
                        EditorGUILayout.EndScrollView();

                        // Puts back the saved scrollbar styles so the rest of the window and later
                        // passes use the skin's usual bars.
                        GUI.skin.verticalScrollbar = vScrollBar;
                        GUI.skin.verticalScrollbarThumb = vScrollBarThumb;
                        GUI.skin.verticalScrollbarUpButton = vScrollBtnUp;
                        GUI.skin.verticalScrollbarDownButton = vScrollBtnDown;
                        
                    }
                    EditorGUILayout.EndVertical();

                    GUILayout.Space(10);
                }
                EditorGUILayout.EndHorizontal();

               
                GUILayout.Space(5);

                // Footer band 30 pixels tall. Flexible spaces above and below centre its row
                // vertically.
                EditorGUILayout.BeginVertical(GUILayout.Height(30));
                {
                    GUILayout.FlexibleSpace();
                    
                    EditorGUILayout.BeginHorizontal();
                    {
                        GUILayout.Space(10);
                        
                        EditorGUILayout.BeginHorizontal();
                        {
                            // Writes DataController.ShowAtStartUp on every pass, so the setting
                            // changes as soon as the box is clicked.
                            DataController.ShowAtStartUp = EditorGUILayout.Toggle("", DataController.ShowAtStartUp, _toggleStyle, GUILayout.Height(16), GUILayout.Width(16));
                            EditorGUILayout.BeginVertical();
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.LabelField("Show at StartUp", _showAtStartUpLabelStyle, GUILayout.Width(100));
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.EndVertical();
                        }
                        EditorGUILayout.EndHorizontal();
                        
                        // Right-aligned through _currentVersionStyle, so it sits opposite the
                        // toggle in the same row.
                        EditorGUILayout.LabelField($"Current version: {DataController.CURRENT_VERSION_SDK}", _currentVersionStyle);
                        
                        GUILayout.Space(10);
                    }
                    
                    EditorGUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                }
                EditorGUILayout.EndVertical(); 
                
                GUILayout.Space(5);
            }
            EditorGUILayout.EndVertical();
        }

        #endregion
        
        #region Login  logic

        /// <summary>
        /// Sends the field values to LoginController. For example, if the username is empty, it
        /// logs a message and returns before any request is built. Otherwise the callback stores
        /// the returned user. The panel layout still switches on LoginController.IsLoggedIn, not on
        /// _currentUser.
        /// </summary>
        private void Login()
        {
            if (string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_password))
            {
                Debug.Log("Login error : UserName or Passowrd is null!");
                return;
            }
            LoginDTO userData = new LoginDTO()
            {
                Login = _userName,
                Password = _password
            };
            LoginController.Login(userData, (UserInfoDTO user) =>
            {
                _currentUser = user;
            });
        }

        /// <summary>
        /// Ends the session through LoginController, then clears the fields according to the
        /// remember-me flag.
        /// </summary>
        private void Logout()
        {
            Debug.Log("Log Out");
            LoginController.LogOut();
            // With remember-me off, both fields are emptied. With it on, the username is kept, the
            // password is emptied and the flag is turned off, so the next logout clears both
            // unless it is ticked again.
            if (!DataController.RememberMe)
            {
                _userName = string.Empty;
                _password = string.Empty;
            }
            else
            {
                _password = string.Empty;
                DataController.RememberMe = false;
            }
            // Drops keyboard focus so a field that held it does not keep showing its old edit text
            // after the values above change.
            GUI.FocusControl(""); 
        }

        /// <summary>
        /// Opens the account registration page in the system's default browser.
        /// </summary>
        private void CreateNewAcc()
        {
            Application.OpenURL("https://www.vrportal.example/register"); 
        }

        /// <summary>
        /// Maps the index passed by the link buttons to a page opened in the browser. 0 opens the
        /// SDK document and 1 opens the site root. Values outside 0 to 3 fall to the default and
        /// open nothing.
        /// </summary>
        private void OpenLinkInBrowser(int linkId)
        {
            switch (linkId)
            {
                case 0:
                   Application.OpenURL("https://www.vrportal.example/files/AvatarsSDKv2.0.pdf"); 
                    break;
                case 1:
                    Application.OpenURL("https://www.vrportal.example/"); 
                    break;
                case 2:
                    break;
                case 3:
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
