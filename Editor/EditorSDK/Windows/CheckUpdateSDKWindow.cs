/*
 * Checks whether a newer SDK exists and walks the user through downloading and applying it. Init
 * loads fonts and a background texture, creates an UpdateSDKController and starts the version
 * check. OnGUI then reads the controller's flags on every pass and shows one state: waiting, up to
 * date, offer download, download progress, or offer update. Styles are rebuilt on every OnGUI
 * call. Buttons are created once and only re-initialized afterwards. Init must run before
 * SubscribeToEvents, because the controller is created inside Init.
 */
using RaldaVio.SDK.CustomElement;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class CheckUpdateSDKWindow : Window
    {
        #region Private Variables

        /// <summary>
        /// Owns the check and download state. It is created in Init, and if it is null, OnFocus and
        /// OnGUI close the window.
        /// </summary>
        private UpdateSDKController _updateSDK;

        /// <summary>
        /// A solid-colour texture painted behind the whole layout.
        /// </summary>
        private Texture2D _mainBg     = null;

        #region Styles

        private GUIStyle _normalLabelStyle       = null;
        private GUIStyle _patchNotesTextLabelStyle = null;
        private GUIStyle _currentVersionStyle      = null;

        #endregion
        
        private RadialButton _downloadBtn       = null;
        private RadialButton _updateBtn         = null;
        
        /// <summary>
        /// Loaded from editor resources in Init and used by the label and button styles built in
        /// InitStyles and InitButtons.
        /// </summary>
        private Font _sony_Sketch;
        private Font _sourceSansPro_Regular;
        
        #endregion

        #region Standart Methods
        public override void OnEnable()
        {
            base.OnEnable();
            // Must come before the subscription: _updateSDK does not exist until Init creates it.
            Init();
            _updateSDK.SubscribeToEvents();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _updateSDK.UnsubscribeFromEvents();
        }
        #endregion
        
        //-----------------------------------------------------------------------------
        
        #region Inits Methods

        public override void Init()
        {
            // Builds a texture filled with a single dark colour (18, 24, 31), used later as the
            // window background.
            _mainBg   = GUIHelper.GetTextureWithColor(new Color32(18, 24, 31, 255));
            
            _sony_Sketch           = (Font)EditorGUIUtility.Load("Fonts/Sony_Sketch.ttf");
            _sourceSansPro_Regular = (Font)EditorGUIUtility.Load("Fonts/SourceSansPro-Regular.ttf");

            // A new controller is created each time the window is enabled, so every enable starts
            // a fresh version check.
            _updateSDK = new UpdateSDKController();
            _updateSDK.CheckUpdateSDK();
        }

        public override void InitStyles()
        {
            // The centred white label used for every status message.
            _normalLabelStyle = new GUIStyle("label")
            {
                normal    = {textColor = Color.white},
                alignment = TextAnchor.MiddleCenter,
                fontSize  = 13,
                font = _sourceSansPro_Regular
            };
            
            // Right-aligned so the version text sits at the right edge of the footer row.
            _currentVersionStyle = new GUIStyle("label");
            _currentVersionStyle.normal.textColor = Color.white;
            _currentVersionStyle.fontSize = 13;
            _currentVersionStyle.fontStyle = FontStyle.Normal;
            _currentVersionStyle.alignment = TextAnchor.MiddleRight;
            _currentVersionStyle.font = _sourceSansPro_Regular;
        }

        public override void InitButtons()
        {
            // baseStyle only serves as a template. style copies it and swaps the font and size,
            // and hoverStyle copies style and turns the text white.
            GUIStyle baseStyle = new GUIStyle("label")
            {
                fontSize = 13,
                alignment = TextAnchor.MiddleCenter,
                normal = {textColor = Color.black},
                font = _sourceSansPro_Regular
            };

            GUIStyle style = new GUIStyle(baseStyle)
            {
                font = _sony_Sketch,
                fontSize = 18,
            };
            
            GUIStyle hoverStyle = new GUIStyle(style)
            {
                normal = {textColor = Color.white},
            };

            // Only the first call creates the button. On later calls, which come from every OnGUI,
            // only Init is called on the existing instance, so the click callback is bound once.
            if (_downloadBtn == null)
            {
                _downloadBtn = new RadialButton(
                    "Download",
                    5,
                    new RadialButtonStyle(
                        Color.white,
                        new Color32(30, 120, 180, 255),
                        style,
                        hoverStyle),
                    (() => { _updateSDK.GetActualVersionSDK();} )    
                );
            }
            else
            {
                _downloadBtn?.Init();
            }

            if (_updateBtn == null)
            {
                _updateBtn = new RadialButton(
                    "Update",
                    5,
                    new RadialButtonStyle(
                        Color.white,
                        new Color32(30, 120, 180, 255),
                        style,
                        hoverStyle),
                    (() =>
                    {
                        _updateSDK.UpdateSDK();
                        CloseWindow();
                    })   
                );
            }
            else
            {
                _updateBtn?.Init();
            }
        }
        
        private void InitializeTextures()
        {
            if (_mainBg != null)
            {
                
            }
        }
        #endregion

        //-----------------------------------------------------------------------------
        
        #region Unity behavior Methods

        public override void OnFocus()
        {
            base.OnFocus();
            // Without a controller there is nothing to show, so the window closes itself.
            if (_updateSDK == null)
            {
                CloseWindow();
                return;
            }
        }

        public override void OnGUI()
        {
            // Both are rebuilt on every GUI pass, before any drawing.
            InitStyles();
            InitButtons();
            // This vertical group wraps all content, and its rect is used to paint the background.
            // It is closed at the end of OnGUI.
            Rect mainRect = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            if (_mainBg != null) GUI.DrawTexture(mainRect,_mainBg);
            
            if (_updateSDK == null)
            {
                CloseWindow();
                return;
            }

            GUILayout.FlexibleSpace();
            
            // The branches run from the earliest state to the latest. The check is not done: wait.
            // The version is current: nothing to do. Neither started nor downloaded: offer
            // download. Started but not downloaded: progress. Otherwise, downloaded: offer update.
            if (!_updateSDK.IsCheckDone)
            {
                GUILayout.Label("Wait...", _normalLabelStyle);
            }
            else if (_updateSDK.IsActualVersionSDK)
            {
                GUILayout.Label("No updates found. The actual version is used.", _normalLabelStyle);
            }
            else if (!_updateSDK.IsStartDownload && !_updateSDK.IsDownloaded)
            {
                GUILayout.Label($"A new version \"{_updateSDK.ServerVersionSDK}\" is available \n To download the new version, click the button below.", _normalLabelStyle);

                GUILayout.FlexibleSpace();
                EditorGUILayout.BeginHorizontal();
                
                GUILayout.FlexibleSpace();
                // The button is drawn into a group at most 100 px wide, centred by flexible space
                // on both sides.
                Rect buttonRect = EditorGUILayout.BeginVertical(GUILayout.Height(10), GUILayout.MaxWidth(100));
                _downloadBtn.DrawButton(buttonRect);
                
                EditorGUILayout.EndVertical();
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }
            else if (!_updateSDK.IsDownloaded)
            {
                // A 25 px high row with 15 px margins holds the progress bar and its caption.
                EditorGUILayout.BeginHorizontal(GUILayout.Height(25));
                {
                    GUILayout.Space(15);
                    
                    Rect progressBarRect = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true));
                    // DownloadProgress is read as a percentage and scaled to the 0–1 fraction that
                    // ProgressBar expects. For example, 45 becomes 0.45.
                    EditorGUI.ProgressBar(progressBarRect, _updateSDK.DownloadProgress/100.0f, "");
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label($"Downloading SDK {_updateSDK.DownloadProgress}%", EditorStyles.boldLabel);
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndVertical();
                    
                    
                    
                    GUILayout.Space(15);
                }
                EditorGUILayout.EndHorizontal();
            }
            else
            {
                // Reached only when IsDownloaded is true.
                GUILayout.Label($"A new version \"{_updateSDK.ServerVersionSDK}\" has been downloaded \n To update it, click the button below.", _normalLabelStyle);

                GUILayout.FlexibleSpace();
                EditorGUILayout.BeginHorizontal();
                
                GUILayout.FlexibleSpace();
                Rect buttonRect = EditorGUILayout.BeginVertical(GUILayout.Height(10), GUILayout.MaxWidth(100));

                _updateBtn.DrawButton(buttonRect);
                
                EditorGUILayout.EndVertical();
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }

            GUILayout.FlexibleSpace();
            
            // A 30 px footer shows the installed version, right-aligned and 10 px from the edge.
            EditorGUILayout.BeginVertical(GUILayout.Height(30));
            GUILayout.FlexibleSpace();
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label($"Current version: {DataController.CURRENT_VERSION_SDK}", _currentVersionStyle);
            GUILayout.Space(10);
            EditorGUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();


            EditorGUILayout.EndVertical();
        }
        
        #endregion
    }
}
