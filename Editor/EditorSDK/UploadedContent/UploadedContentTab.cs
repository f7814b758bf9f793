/*
 * Shows one collapsible editor panel listing the bundles uploaded for a single BundleObjectType,
 * drawn on each IMGUI pass by DrawContent. Clicking the header opens the panel and calls
 * LoadTabContent, which sends a GET request. Its success callback rebuilds the list of
 * UploadedContentTabItem rows, and closing the panel empties that list through ClearTab. Each row
 * is given OnDeleteItem, which drops the row locally, sends a DELETE request and reloads the list
 * whatever the outcome. The network callbacks and the drawing code share _content, _isSetContent
 * and _isContentLoading, which decide whether rows, an empty notice or a waiting notice are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.BundleObject;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.Managers;

namespace RaldaVio.SDK.EditorSDK.UploadedContent
{
    public class UploadedContentTab
    {
        /// <summary>
        /// Rows currently shown. Null until the first ClearTab or successful load, and emptied
        /// whenever the panel closes.
        /// </summary>
        private List<UploadedContentTabItem> _content = null;

        private BundleObjectType _tabType;
        private Texture2D _contentBg;
        private Texture2D _dividerLineBg;

        private Texture2D _openContentTab;
        private Texture2D _closeContentTab;

        private Texture2D _verticalScrollBg;
        private Texture2D _verticalScrollThumbBg;

        private GUIStyle _manageUploadedLabelStyle;
        private GUIStyle _infoValueLabelStyle;
        private GUIStyle _infoLabelStyle;

        private GUIStyle _verticalScrollStyle;
        private GUIStyle _verticalScrollThumbStyle;

        private Font _sourceSansPro_Regular;

        private Vector2 _contentPos;

        private Rect _mainRect;
        private bool _isContentLoading;

        /// <summary>
        /// Count cached from the last successful load. ClearTab leaves it alone, so a closed header
        /// still shows how many items were loaded last time.
        /// </summary>
        private int _contentCount;
        /// <summary>
        /// True once a load has finished and _content holds its result. While false, an open panel
        /// shows the waiting notice instead of rows.
        /// </summary>
        private bool _isSetContent = false;
        private bool _isOpen;

        public UploadedContentTab(BundleObjectType tabType)
        {
            _contentBg = GUIHelper.GetTextureWithColor(new Color32(64, 69, 74, 255));

            _dividerLineBg = GUIHelper.GetTextureWithColor(Color.white);

            _sourceSansPro_Regular = (Font)EditorGUIUtility.Load(@"Fonts/SourceSansPro-Regular.ttf");

            _openContentTab = (Texture2D)EditorGUIUtility.Load(@"OpenTab_TabIcon.png");
            _closeContentTab = (Texture2D)EditorGUIUtility.Load(@"CloseTab_TabIcon.png");

            _verticalScrollBg = (Texture2D)EditorGUIUtility.Load(@"ProgressBar_Container01.png");
            _verticalScrollThumbBg = (Texture2D)EditorGUIUtility.Load(@"ProgressBar_Indicator.png");

            _tabType = tabType;

            _contentPos = Vector2.zero;

            _isContentLoading = false;

            _contentCount = 0;

            InitGUIStyles();
        }

        /// <summary>
        /// Returns an empty string for any tab type not listed, so such a header would read just
        /// "(n)".
        /// </summary>
        private string GetTabTitle
        {
            get
            {
                switch (_tabType)
                {
                    case BundleObjectType.AVATAR:
                        {
                            return "Avatars";
                        }
                    case BundleObjectType.BUILDING_ITEM:
                        {
                            return "Building Items";
                        }
                    case BundleObjectType.INVENTORY_OBJECT:
                        {
                            return "Inventory Objects";
                        }
                    case BundleObjectType.DORRANIX_WORLD:
                        {
                            return "Dorranix Worlds";
                        }
                }

                return "";
            }
        }

        /// <summary>
        /// An open panel reports the live row count, which drops as soon as a row is deleted. A
        /// closed panel reports the cached _contentCount, which is 0 before any load.
        /// </summary>
        public int GetContentCount
        {
            get
            {
                if (_isOpen)
                {
                    if (_content == null) 
                        return 0;

                    return _content.Count;
                }
                else
                {
                    return _contentCount;
                }
            }
        }

        public bool IsSetContent
        {
            set
            {
                _isSetContent = value;
            }

            get
            {
                return _isSetContent;
            }
        }

        public bool IsHaveContent
        {
            get
            {
                return GetContentCount > 0;
            }
        }

        /// <summary>
        /// The setter is private; only a click on the header in DrawContent toggles it.
        /// </summary>
        public bool IsOpenTab
        {
            private set
            {
                _isOpen = value;
            }
            get
            {
                return _isOpen;
            }
        }

        private void InitGUIStyles()
        {
            _manageUploadedLabelStyle = new GUIStyle("label");
            _manageUploadedLabelStyle.fontSize = 12;
            _manageUploadedLabelStyle.fontStyle = FontStyle.Normal;
            _manageUploadedLabelStyle.alignment = TextAnchor.MiddleLeft;
            _manageUploadedLabelStyle.normal.textColor = Color.white;
            _manageUploadedLabelStyle.font = _sourceSansPro_Regular;

            _infoValueLabelStyle = new GUIStyle(_manageUploadedLabelStyle);
            _infoValueLabelStyle.alignment = TextAnchor.MiddleCenter;
            _infoValueLabelStyle.fontSize = 13;
            _infoValueLabelStyle.fontStyle = FontStyle.Bold;

            _infoLabelStyle = new GUIStyle("label");
            _infoLabelStyle.normal.textColor = new Color32(186, 185, 193, 255);
            _infoLabelStyle.fontStyle = FontStyle.Bold;
            _infoLabelStyle.alignment = TextAnchor.MiddleCenter;
            _infoLabelStyle.fontSize = 10;

            // Both scrollbar styles get 6-pixel-wide custom textures. They are swapped into
            // GUI.skin only while the item list is drawn.
            _verticalScrollStyle = new GUIStyle("verticalscrollbar");
            _verticalScrollStyle.normal.background = _verticalScrollBg;
            _verticalScrollStyle.fixedWidth = 6;

            _verticalScrollThumbStyle = new GUIStyle("verticalscrollbarthumb");
            _verticalScrollThumbStyle.normal.background = _verticalScrollThumbBg;
            _verticalScrollThumbStyle.fixedWidth = 6;
        }

        public void DrawContent()
        {
            if (IsOpenTab)
            {
                // Open with rows gives a fixed 500-pixel panel, and the rows scroll inside it.
                // Open but empty or still loading gives 30 to 50 pixels, enough for one notice
                // line.
                int maxHeight = IsHaveContent ? 500 : 50;
                int minHeight = IsHaveContent ? 500 : 30;

                // Every Begin call in this method needs its matching End later in the same pass,
                // in every branch, or Unity's layout reports a mismatch error.
                _mainRect = EditorGUILayout.BeginVertical(GUILayout.MinHeight(minHeight), GUILayout.MaxHeight(maxHeight), GUILayout.ExpandWidth(true));
            }
            else
                _mainRect = EditorGUILayout.BeginVertical(GUILayout.MinHeight(30), GUILayout.ExpandWidth(true));

            // Fills the panel rect with the background colour, using no border width and a
            // 20-pixel corner radius.
            GUI.DrawTexture(_mainRect, _contentBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, 20);

            GUILayout.Space(5);

            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(10);

            // For example, an open avatar tab with 3 rows reads "Avatars(3)".
            string title = GetTabTitle + "(" + GetContentCount.ToString() + ")";
            if (GUILayout.Button(title, EditorStyles.label, GUILayout.ExpandWidth(true)))
            {
                // Opening requests fresh data every time, and closing discards the rows, so
                // reopening always reloads from the server.
                IsOpenTab = !IsOpenTab;
                if (IsOpenTab)
                    LoadTabContent();
                else
                    ClearTab();
            }

            EditorGUILayout.BeginHorizontal(GUILayout.Width(20f));
            if (IsOpenTab)
                GUILayout.Label(_closeContentTab);
            else
                GUILayout.Label(_openContentTab);
            EditorGUILayout.EndHorizontal();

            GUILayout.Space(10);
            EditorGUILayout.EndHorizontal();

            GUILayout.Space(5);

            if (IsOpenTab)
            {
                GUILayout.Space(5);

                EditorGUILayout.BeginHorizontal();
                GUILayout.Space(30);
                GUILayout.Label("Preview", _infoLabelStyle);
                GUILayout.FlexibleSpace();

                GUILayout.Label("Author", _infoLabelStyle);
                GUILayout.FlexibleSpace();

                GUILayout.Label("Name", _infoLabelStyle);
                GUILayout.FlexibleSpace();

                GUILayout.Label("Access", _infoLabelStyle);

                GUILayout.Space(40);
                GUILayout.Label("Actions", _infoLabelStyle);
                // Right padding after the Actions label grows from 30 to 60 pixels once there are
                // more than three rows.
                GUILayout.Space(GetContentCount > 3 ? 60 : 30);
                EditorGUILayout.EndHorizontal();

                GUILayout.Space(5);

                if (IsSetContent)
                {
                    if (IsHaveContent)
                    {
                        // GUI.skin is shared by all IMGUI drawing, so the current scrollbar styles
                        // are saved here and put back after the scroll view. Without the restore,
                        // other controls would keep drawing the thin custom bar.
                        GUIStyle vScrollbar = GUI.skin.verticalScrollbar;
                        GUIStyle vScrollbarThumb = GUI.skin.verticalScrollbarThumb;

                        GUIStyle vScrollbarUpButton = new GUIStyle("verticalscrollbarupbutton");
                        GUIStyle vScrollbarDownButton = new GUIStyle("verticalscrollbardownbutton");

                        GUI.skin.verticalScrollbar = _verticalScrollStyle;
                        GUI.skin.verticalScrollbarThumb = _verticalScrollThumbStyle;
                        // Nulling the arrow-button styles draws the scroll view without up and
                        // down buttons.
                        GUI.skin.verticalScrollbarUpButton = null;
                        GUI.skin.verticalScrollbarDownButton = null;

                        EditorGUILayout.BeginHorizontal();
                        GUILayout.Space(10f);
                        // _contentPos keeps the scroll offset between repaints and is not reset
                        // when the list reloads.
                        _contentPos = EditorGUILayout.BeginScrollView(_contentPos);

                        for (int i = 0; i < _content.Count; i++)
                        {
                            _content[i].DrawElement();

                            // A 2-pixel white divider goes between rows only, never after the last
                            // one.
                            if (i < _content.Count - 1)
                            {
                                EditorGUILayout.BeginHorizontal(GUILayout.Height(2), GUILayout.ExpandWidth(true));
                                var rect = EditorGUILayout.BeginVertical();
                                GUI.DrawTexture(rect, _dividerLineBg);
                                GUILayout.FlexibleSpace();
                                EditorGUILayout.EndVertical();
                                GUILayout.Space(10);
                                EditorGUILayout.EndHorizontal();
                            }
                        }

                        EditorGUILayout.EndScrollView();
                        GUILayout.Space(10f);
                        EditorGUILayout.EndHorizontal();

                        GUI.skin.verticalScrollbar = vScrollbar;
                        GUI.skin.verticalScrollbarThumb = vScrollbarThumb;
                        // The arrow buttons get back fresh styles looked up by name, not the
                        // skin's earlier style objects.
                        GUI.skin.verticalScrollbarUpButton = vScrollbarUpButton;
                        GUI.skin.verticalScrollbarDownButton = vScrollbarDownButton;
                    }
                    else
                    {
                        EditorGUILayout.BeginHorizontal();

                        GUILayout.FlexibleSpace();
                        GUILayout.Label("There is nothing here!!", _manageUploadedLabelStyle);
                        GUILayout.FlexibleSpace();

                        EditorGUILayout.EndHorizontal();
                    }
                }
                else
                {
                    // Shown while no load has completed since the panel opened. This includes a
                    // failed request, which clears the list but leaves IsSetContent false.
                    EditorGUILayout.BeginHorizontal();

                    GUILayout.FlexibleSpace();
                    GUILayout.Label("Wait downloading content!!", _manageUploadedLabelStyle);
                    GUILayout.FlexibleSpace();

                    EditorGUILayout.EndHorizontal();
                }

                GUILayout.Space(5);

                GUILayout.FlexibleSpace();
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Always leaves _content non-null and empty. The success callback relies on this to add
        /// rows straight after calling it.
        /// </summary>
        public void ClearTab()
        {
            IsSetContent = false;

            if (_content == null)
                _content = new List<UploadedContentTabItem>();
            else
                _content.Clear();
        }

        public void LoadTabContent()
        {
            // While a request is in flight, further calls return at once, so repeated header
            // clicks or deletes don't stack requests. Both callbacks clear the flag.
            if (_isContentLoading)
                return;

            _isContentLoading = true;

            // The tab type's enum name in upper case is appended to the endpoint; for example,
            // BundleObjectType.AVATAR adds "AVATAR".
            string url = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_BUNDLE_INFO_LIST_BY_CONTENT_TYPE + _tabType.ToString().ToUpper();
            NetworkManager.CreateGetRequest(url, LoadTabContentSuccess, LoadTabContentError);
        }

        private void LoadTabContentSuccess(string response)
        {
            _isContentLoading = false;
            // Earlier rows are dropped first, so a reload replaces the list rather than appending
            // to it.
            ClearTab();

            // A null result, as from a JSON "null" body, leaves the list empty and still counts as
            // a finished load.
            List<AssetBundleDTO> list = JsonConvert.DeserializeObject<List<AssetBundleDTO>>(response);
            if (list != null)
            {
                foreach (var item in list)
                {
                    // Each row gets OnDeleteItem as its delete callback but no privacy callback.
                    _content.Add(new UploadedContentTabItem(item, OnDeleteItem));
                }
            }
            else
            {
                _content?.Clear();
            }

            IsSetContent = true;

            // Only a successful load updates the cached count that a closed header shows.
            if (_content != null)
                _contentCount = _content.Count;
        }

        private void LoadTabContentError(string response)
        {
            Debug.LogWarning("Can`t get uploaded content from this data [" + response + "]");

            // The list empties but IsSetContent stays false, so the open panel keeps showing the
            // waiting notice until another load succeeds.
            ClearTab();
            _isContentLoading = false;
        }

        private void OnDeleteItem(int id)
        {
            // The row disappears before the server answers. If no row has that id, the DELETE
            // request is still sent.
            UploadedContentTabItem foundItem = _content?.Find(x => x.GetId == id);
            if (foundItem != null)
                _content?.Remove(foundItem);

            string url = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.REMOVE_BUNDLE + id.ToString();
            NetworkManager.CreateDeleteRequest(url, OnDeleteItemSuccess, OnDeleteItemError);
        }

        private void OnDeleteItemSuccess(string response)
        {
            // Reloading after either outcome brings the list back in line with the server, and the
            // row shows again if the server still has it.
            LoadTabContent();
        }

        private void OnDeleteItemError(string response)
        {
            Debug.LogError(response);
            LoadTabContent();
        }
    }
}
