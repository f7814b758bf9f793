/*
 * Draws one row of the uploaded-content list for a single AssetBundleDTO: a preview image, author,
 * name, access state and two action buttons. The constructor builds both RadialButtons and starts
 * a GET request for the preview. That request's success callback decodes the bytes into a texture,
 * which DrawElement shows once it is set. Button presses only forward the item id to callbacks
 * supplied by the owner; if no callback was supplied, a press does nothing.
 */
using System;
using RaldaVio.SDK.CustomElement;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.UploadedContent
{
    public class UploadedContentTabItem
    {
        private Texture2D _previewBg;
        /// <summary>
        /// Null until the preview download succeeds. DrawElement shows "Wait..." while it is null,
        /// and it stays null if the download fails.
        /// </summary>
        private Texture2D _previewRef;

        private GUIStyle _infoValueLabelStyle;

        private RadialButton _publicPrivateBtn;
        private RadialButton _deleteBtn;

        private Font _sourceSansPro_Regular;
        private AssetBundleDTO _item;

        private Action<int> _onDelete;
        private Action<int, bool> _onSwitchPrivacy;

        /// <summary>
        /// Leaves _item null, for which GetId returns -1.
        /// </summary>
        public UploadedContentTabItem() { }

        public UploadedContentTabItem(AssetBundleDTO item, Action<int> onDelete = null, Action<int, bool> onSwitchPrivacy = null)
        {
            _item = item;

            _onDelete = onDelete;
            _onSwitchPrivacy = onSwitchPrivacy;
            _previewBg = (Texture2D)EditorGUIUtility.Load(@"UploadedContent_Assets_PreviewFrame.png");
            _sourceSansPro_Regular = (Font)EditorGUIUtility.Load(@"Fonts/SourceSansPro-Regular.ttf");

            GUIStyle deleteButtonStyle = new GUIStyle("label");
            deleteButtonStyle.fontSize = 15;
            deleteButtonStyle.alignment = TextAnchor.MiddleCenter;
            deleteButtonStyle.normal.textColor = Color.black;
            deleteButtonStyle.font = _sourceSansPro_Regular;

            GUIStyle deleteButtonHoverStyle = new GUIStyle(deleteButtonStyle);
            deleteButtonHoverStyle.normal.textColor = Color.white;

            if (_publicPrivateBtn == null)
            {
                // The public/private button is grey in both states, and its tooltip says the
                // feature is not yet available. A press only reaches _onSwitchPrivacy, which
                // UploadedContentTab never supplies.
                _publicPrivateBtn = new RadialButton("", 5, new RadialButtonStyle(Color.grey, Color.grey, deleteButtonHoverStyle, deleteButtonHoverStyle), PressPublicPrivateButton);
            }

            if (_deleteBtn == null)
            {
                // The delete button turns red with white text on hover.
                _deleteBtn = new RadialButton("Delete", 5, new RadialButtonStyle(Color.white, new Color32(230, 42, 39, 255), deleteButtonStyle, deleteButtonHoverStyle), PressDeleteButton);
            }

            // The preview is requested as soon as the row is built, so each load of the tab starts
            // one preview request per item.
            LoadPreview(_item.id);
        }

        public int GetId
        {
            get
            {
                if (_item == null)
                    return -1;

                return _item.id;
            }
        }

        public void DrawElement()
        {
            // The value style is rebuilt on every draw. Word wrap lets long authors and names wrap
            // inside their column.
            _infoValueLabelStyle = new GUIStyle("Label");
            _infoValueLabelStyle.alignment = TextAnchor.MiddleCenter;
            _infoValueLabelStyle.fontSize = 13;
            _infoValueLabelStyle.fontStyle = FontStyle.Bold;

            _infoValueLabelStyle.wordWrap = true;
            _infoValueLabelStyle.normal.textColor = Color.white;

            // The row has a fixed height of 110 pixels. Its columns, left to right, are preview,
            // author, name, access and actions, separated by flexible space so they line up under
            // the tab's header labels.
            EditorGUILayout.BeginHorizontal(GUILayout.Height(110), GUILayout.ExpandWidth(true));

            EditorGUILayout.BeginHorizontal(GUILayout.Height(110), GUILayout.Width(90), GUILayout.ExpandHeight(true));
            var previewBgRect = EditorGUILayout.BeginVertical(GUILayout.Height(90), GUILayout.Width(90), GUILayout.ExpandHeight(true));
            // The preview frame is drawn 10 pixels below the reserved area.
            Rect previewBg = new Rect(previewBgRect.x, previewBgRect.y + 10, previewBgRect.width, previewBgRect.height);
            GUI.DrawTexture(previewBg, _previewBg, ScaleMode.ScaleToFit);

            if (_previewRef == null)
            {
                GUILayout.FlexibleSpace();
                GUILayout.Label("Wait...", _infoValueLabelStyle);
            }
            else
            {
                // The image sits 3 pixels inside the 90-pixel frame at 84 by 84 pixels (90 minus 3
                // on each side), cropped to fill and rounded with a 13-pixel radius.
                Rect previewRect = new Rect(previewBg.x + 3, previewBg.y + 3, 84f, 84f);
                GUI.DrawTexture(previewRect, _previewRef, ScaleMode.ScaleAndCrop, true, 0, Color.white, 0, 13);

                GUILayout.FlexibleSpace();
            }

            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();


            // Author
            EditorGUILayout.BeginVertical(GUILayout.Height(110), GUILayout.MinWidth(110));

            GUILayout.FlexibleSpace();
            GUILayout.Label(_item.author, _infoValueLabelStyle);
            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();
            GUILayout.FlexibleSpace();

            // Name
            EditorGUILayout.BeginVertical(GUILayout.Height(110));

            GUILayout.FlexibleSpace();
            GUILayout.Label(_item.name, _infoValueLabelStyle);
            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();
            GUILayout.FlexibleSpace();


            // Access
            EditorGUILayout.BeginVertical(GUILayout.Height(110), GUILayout.Width(70));

            GUILayout.FlexibleSpace();
            GUILayout.Label(_item.isPublic ? "Public" : "Private", _infoValueLabelStyle);
            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();
            GUILayout.Space(10);

            EditorGUILayout.BeginVertical(GUILayout.Height(110), GUILayout.Width(110));
            GUILayout.FlexibleSpace();

            // RadialButton draws into the rect returned here. Unity only fills in real layout
            // rects after the layout pass, so the button's position comes from the repaint pass.
            var makeBtnRect = EditorGUILayout.BeginVertical(GUILayout.Width(100), GUILayout.Height(30), GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            GUILayout.FlexibleSpace();
            // The label names the opposite of the current state; for example, a private item shows
            // "Make Public".
            _publicPrivateBtn.DrawButton(makeBtnRect, new GUIContent("Make " + (!_item.isPublic ? "Public" : "Private"), "This feature will be available soon"));
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            GUILayout.Space(5);
            var deleteBtnRect = EditorGUILayout.BeginVertical(GUILayout.Width(100), GUILayout.Height(30), GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            GUILayout.FlexibleSpace();
            _deleteBtn.DrawButton(deleteBtnRect);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            GUILayout.Space(10);

            EditorGUILayout.EndHorizontal();
        }

        private void PressPublicPrivateButton()
        {
            // Passes the requested new state, which is the inverse of isPublic.
            _onSwitchPrivacy?.Invoke(_item.id, !_item.isPublic);
        }

        private void PressDeleteButton()
        {
            // In UploadedContentTab this callback is OnDeleteItem, which removes the row and sends
            // the DELETE request.
            _onDelete?.Invoke(_item.id);
        }

        private void LoadPreview(int id)
        {
            string previewUrl = String.Format(URLContainer.BUNDLES_PREVIEW_LINK, id);
            NetworkManager.CreateGetRequest(previewUrl, LoadPreviewSuccess, LoadPreviewError);
        }

        private void LoadPreviewSuccess(byte[] previewBytes)
        {
            // The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
            // image's dimensions.
            Texture2D preview = new Texture2D(2, 2);
            preview.LoadImage(previewBytes);
            preview.Apply();

            _previewRef = preview;
        }

        private void LoadPreviewError(string response)
        {
            Debug.LogError("Can't load preview " + response);
        }
    }
}
