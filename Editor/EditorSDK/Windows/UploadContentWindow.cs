/*
 * Editor window that lists the logged-in user's uploaded content in four sections, one per bundle
 * object type. Init, run from OnEnable, closes the window when nobody is logged in. Otherwise it
 * caches the user, builds solid background textures, loads the font and scrollbar images, and
 * creates and loads each UploadedContentTab. OnGUI rebuilds the styles on every call, then draws a
 * title bar, the user's nick and user names, and the tabs inside a scroll view whose vertical
 * scrollbar styles are swapped in only while it draws. The styles use assets loaded in Init, so
 * Init must run before the first OnGUI.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.EditorSDK.UploadedContent;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class UploadContentWindow : Window
    {
        #region Custom Styles

        /// <summary>
        /// Solid-colour textures from GUIHelper, painted stretched behind the window, the header
        /// strip and the content area.
        /// </summary>
        private Texture2D _mainBg;
        private Texture2D _topBg;
        private Texture2D _contentBg;
        private Texture2D _manageUploadedIcon;

        private Texture2D _verticalScrollBg;
        private Texture2D _verticalScrollThumbBg;

        private GUIStyle _manageUploadedLabelStyle;
        private GUIStyle _infoLabelStyle;
        private GUIStyle _infoValueLabelStyle;

        private GUIStyle _verticalScrollStyle;
        private GUIStyle _verticalScrollThumbStyle;

        private Font _sourceSansPro_Regular;

        #endregion

        #region Variable

        /// <summary>
        /// One tab per bundle object type, each loaded once in Init. They are drawn in the order
        /// inventory, building, avatar, world, which differs from the order they are created.
        /// </summary>
        private UploadedContentTab _inventoryObjTab;
        private UploadedContentTab _buildingItemTab;
        private UploadedContentTab _dorranixWorldTab;
        private UploadedContentTab _avatarTab;

        /// <summary>
        /// Scroll offset of the tab list, kept between OnGUI calls and reset to zero in Init.
        /// BeginScrollView takes and returns a Vector2, so it converts implicitly and z stays zero.
        /// </summary>
        private Vector3 _contentPos;
        /// <summary>
        /// Set only when Init finds a logged-in user; OnGUI reads its NickName and UserName every
        /// frame.
        /// </summary>
        private DTO.UserInfoDTO _currentUser;

        #endregion

        #region Override

        public override void OnEnable()
        {
            // The base call subscribes the window to play-mode switches before the login check can
            // close it.
            base.OnEnable();
            Init();
        }

        public override void Init()
        {
            // When logged out the window closes and every field below stays unset.
            if(!LoginController.IsLoggedIn)
            {
                Debug.LogWarning("Please logged in!!!!!");
                CloseWindow();
            }
            else
            {
                _currentUser = DataController.User;

                _contentPos = Vector3.zero;
                _topBg = GUIHelper.GetTextureWithColor(new Color32(112, 112, 112, 255));
                _mainBg = GUIHelper.GetTextureWithColor(new Color32(17, 23, 30, 255));
                _contentBg = GUIHelper.GetTextureWithColor(new Color32(64, 69, 74, 255));

                _sourceSansPro_Regular = EditorGUIUtility.Load("Fonts/SourceSansPro-Regular.ttf") as Font;
                _manageUploadedIcon = EditorGUIUtility.Load("UploadedContent_TitleIcon.png") as Texture2D;

                _verticalScrollBg = EditorGUIUtility.Load("ProgressBar_Container.png") as Texture2D;
                _verticalScrollThumbBg = EditorGUIUtility.Load("ProgressBar_Indicator.png") as Texture2D;

                _inventoryObjTab = new UploadedContentTab(BundleObjectType.INVENTORY_OBJECT);
                _buildingItemTab = new UploadedContentTab(BundleObjectType.BUILDING_ITEM);
                _dorranixWorldTab = new UploadedContentTab(BundleObjectType.DORRANIX_WORLD);
                _avatarTab = new UploadedContentTab(BundleObjectType.AVATAR);

                // Content is loaded here once per enable, not on each draw; reopening or
                // re-enabling the window reloads it.
                _inventoryObjTab.LoadTabContent();
                _buildingItemTab.LoadTabContent();
                _dorranixWorldTab.LoadTabContent();
                _avatarTab.LoadTabContent();
            }
        }

        public override void InitStyles()
        {
            // A new set of GUIStyle objects is built on every call because OnGUI calls this each
            // time it runs.
            _manageUploadedLabelStyle = new GUIStyle("label")
            {
                fontSize = 12,
                fontStyle = FontStyle.Normal,
                alignment = TextAnchor.MiddleLeft
            };
            _manageUploadedLabelStyle.normal.textColor = Color.white;
            _manageUploadedLabelStyle.font = _sourceSansPro_Regular;

            _infoLabelStyle = new GUIStyle("label");
            _infoLabelStyle.normal.textColor = new Color32(186, 185, 193, 255);
            _infoLabelStyle.fontStyle = FontStyle.Bold;


            _infoValueLabelStyle = new GUIStyle("label");
            _infoValueLabelStyle.normal.textColor = Color.white;
            _infoValueLabelStyle.fontStyle = FontStyle.Bold;
            _infoValueLabelStyle.fontSize = 13;

            // A fixed width of 6 gives a thin bar drawn with the container and indicator images
            // loaded in Init.
            _verticalScrollStyle = new GUIStyle("verticalscrollbar")
            {
                normal = { background = (_verticalScrollBg) },

                fixedWidth = 6,
            };

            _verticalScrollThumbStyle = new GUIStyle("verticalscrollbarthumb")
            {
                normal = { background = (_verticalScrollThumbBg) },
                fixedWidth = 6
            };
        }

        public override void OnGUI()
        {
            base.OnGUI();
            InitStyles();
            // The login check repeats on each GUI pass, so logging out while the window is open
            // closes it on the next repaint.
            if (!LoginController.IsLoggedIn)
            {
                Debug.LogWarning("Please logged in!!!!!");
                CloseWindow();
            }
            else
            {
                // The outer vertical group expands to fill the window; its rect is used to paint
                // the main background, and it is closed only after the scroll view.
                var canvasPos = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
                GUI.DrawTexture(canvasPos, _mainBg, ScaleMode.StretchToFill);

                EditorGUILayout.BeginVertical(GUILayout.ExpandWidth(true), GUILayout.Height(40));
                // DrawTexture's last argument is a corner radius of 20. The top strip starts at y
                // = -20 and is 58 high, so its upper rounded corners fall outside the window and
                // only 38 pixels with rounded lower corners show over the 103-pixel content panel.
                GUI.DrawTexture(new Rect(0, 0, GetWindowWidth, 103), _contentBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, 20);
                GUI.DrawTexture(new Rect(0, -20, GetWindowWidth, 58), _topBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, 20);

                #region Title

                // Flexible spaces above and below the title row center it vertically in the
                // 40-pixel header group.
                GUILayout.FlexibleSpace();

                EditorGUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
                GUILayout.Space(10);
                GUILayout.Label(_manageUploadedIcon, GUILayout.Height(30), GUILayout.Width(30));
                #region Title Name
                #region Space
                // A nested vertical group with flexible spaces on both sides centers the title
                // text against the 30x30 icon.
                EditorGUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                #endregion
                GUILayout.Label("Manage Uploaded Content", _manageUploadedLabelStyle);
                #region Space
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndVertical();
                #endregion
                #endregion
                EditorGUILayout.EndHorizontal();

                GUILayout.FlexibleSpace();

                #endregion
                EditorGUILayout.EndVertical();

                #region User info

                // A 66-pixel block of three rows. The captions are fixed at 120 pixels wide so the
                // values line up in one column.
                EditorGUILayout.BeginVertical(GUILayout.Height(66));
                EditorGUILayout.BeginHorizontal();
                GUILayout.Space(10);
                GUILayout.Label("Logged in User info:", _infoLabelStyle);

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal();
                GUILayout.Space(10);
                GUILayout.Label("Nick Name:", _infoLabelStyle, GUILayout.Width(120));
                GUILayout.Label(_currentUser.NickName, _infoValueLabelStyle);

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal();
                GUILayout.Space(10);
                GUILayout.Label("User Name:", _infoLabelStyle, GUILayout.Width(120));
                GUILayout.Label(_currentUser.UserName, _infoValueLabelStyle);

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();


                EditorGUILayout.EndVertical();

                #endregion

                #region Tabs
                // The skin's current scrollbar styles are saved so they can be put back after the
                // scroll view. Otherwise every later GUI drawn with this skin would keep the thin
                // custom bar.
                var oldVerticalScrollbar = GUI.skin.verticalScrollbar;
                var oldVerticalScrollbarThumb = GUI.skin.verticalScrollbarThumb;
                var oldVerticalScrollbarUpButton = new GUIStyle("verticalscrollbarupbutton");
                var oldVerticalScrollbarDownButton = new GUIStyle("verticalscrollbardownbutton");

                GUI.skin.verticalScrollbar = _verticalScrollStyle;
                GUI.skin.verticalScrollbarThumb = _verticalScrollThumbStyle;
                // The arrow button styles are cleared to null while the tab list draws.
                GUI.skin.verticalScrollbarUpButton = null;
                GUI.skin.verticalScrollbarDownButton = null;

                // Writing the returned offset back keeps the scroll position between repaints.
                _contentPos = EditorGUILayout.BeginScrollView(_contentPos);
                _inventoryObjTab.DrawContent();
                GUILayout.Space(5);
                _buildingItemTab.DrawContent();
                GUILayout.Space(5);
                _avatarTab.DrawContent();
                GUILayout.Space(5);
                _dorranixWorldTab.DrawContent();
                EditorGUILayout.EndScrollView();

                GUI.skin.verticalScrollbar = oldVerticalScrollbar;
                GUI.skin.verticalScrollbarThumb = oldVerticalScrollbarThumb;
                // The arrow buttons are restored from fresh styles built from the named skin
                // styles captured above.
                GUI.skin.verticalScrollbarUpButton = oldVerticalScrollbarUpButton;
                GUI.skin.verticalScrollbarDownButton = oldVerticalScrollbarDownButton;

                // Closes the full-window vertical group opened at the start of the else branch.
                EditorGUILayout.EndVertical();

                #endregion
            }
        }


        #endregion
    }
}
