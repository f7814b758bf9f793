/*
 * Draws a 150×150 drop target for one bundle object type: a background texture with a centred
 * label naming the type. During repaint it swaps between the normal and hover backgrounds as the
 * mouse enters or leaves the box. OnMouseOver fires only when the background actually changes.
 * When a drag ends with the mouse inside the box, OnDroppedFiles fires with the view's bundle
 * type.
 */
using System;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class ImportView
    {
        public Action<BundleObjectType> OnDroppedFiles;
        public Action<bool> OnMouseOver;


        private Texture2D _normalBG;
        private Texture2D _hoverBG;
        private Texture2D _viewBG;
        private BundleObjectType _bundleType;

        /// <summary>
        /// Leaves every texture null and the bundle type at its default value, so DrawImportView
        /// would draw with a null background.
        /// </summary>
        public ImportView()
        {
        }

        public ImportView(BundleObjectType bundleType, Texture2D normalBG, Texture2D hoverBG)
        {
            _bundleType = bundleType;
            _normalBG = normalBG;
            _hoverBG = hoverBG;

            // Starts in the normal state; the hover check in DrawImportView compares against these
            // references to detect a state change.
            _viewBG = _normalBG;
        }

        public void DrawImportView()
        {
            // A type not handled in the switch keeps this empty label.
            var labelName = string.Empty;

            switch (_bundleType)
            {
                case BundleObjectType.AVATAR:
                    labelName = "Avatar";
                    break;
                case BundleObjectType.BUILDING_ITEM:
                    labelName = "Building\nItem";
                    break;
                case BundleObjectType.INVENTORY_OBJECT:
                    labelName = "Inventory\nObject";
                    break;
                case BundleObjectType.DORRANIX_WORLD:
                    labelName = "Dorranix\nWorld";
                    break;
            }

            var centredStyle = new GUIStyle("label")
            {
                fontSize = 20,
                alignment = TextAnchor.MiddleCenter
            };

            // The returned rect is used below both for drawing the background and for hit testing
            // against the mouse.
            var guiRect = EditorGUILayout.BeginHorizontal(GUILayout.Width(150), GUILayout.Height(150));
            GUI.DrawTexture(guiRect, _viewBG, ScaleMode.ScaleToFit);

            GUIHelper.CenterLabel(labelName, centredStyle);
            EditorGUILayout.EndHorizontal();

            // Gated on Repaint so the hover state flips at most once per drawn frame rather than
            // on every layout or input event.
            if (Event.current.type == EventType.Repaint && guiRect.Contains(Event.current.mousePosition))
            {
                if (_viewBG != _hoverBG)
                {
                    OnMouseOver?.Invoke(true);
                    _viewBG = _hoverBG;
                }
            }
            else if (Event.current.type == EventType.Repaint)
            {
                if (_viewBG != _normalBG)
                {
                    OnMouseOver?.Invoke(false);
                    _viewBG = _normalBG;
                }
            }


            // Fires on any drag that ends over the box; nothing here inspects what was dragged.
            if (Event.current.type == EventType.DragExited)
            {
                if (guiRect.Contains(Event.current.mousePosition))
                    OnDroppedFiles?.Invoke(_bundleType);
            }
        }
    }
}
