/*
 * A pop-up picker for choosing one transform under a given parent. With an empty search box it
 * shows a foldable tree of children; with text it shows a flat, case-insensitive list of every
 * matching descendant. A caller-supplied predicate decides for each transform whether it can be
 * selected, along with a message explaining why not. That verdict drives row shading and whether
 * the Select button appears. Setup must run before OnGUI. Clicking Select passes the choice to the
 * callback and closes the window, as does losing focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class SelectObjectWindow : Window
    {
        private Vector2 _scrollPos;
        private Transform _parent;
        private string _searchByName;
        /// <summary>
        /// The search text the current selection was made under; when it differs from the typed
        /// text, the selection is cleared.
        /// </summary>
        private string _appliedSearchByName;
        private bool _isHaveChild;

        /// <summary>
        /// Transforms whose tree rows are expanded; a row is open exactly when it is in this list.
        /// </summary>
        private List<Transform> _foldOut;

        private Action<Transform> _onSelected;
        /// <summary>
        /// Returns whether a transform may be picked and a message to show when it may not. It is
        /// also called with the current selection, which can be null.
        /// </summary>
        private Func<Transform, (bool, string)> _isCanSelect;

        private Texture _hoverTexture;
        private Texture _selectTexture;
        private Texture _cannotSelectTexture;

        private Transform _selectedObject;

        public void Setup(Transform parent, Action<Transform> onSelected, Func<Transform, (bool, string)> isCanSelect)
        {
            _parent = parent;
            _onSelected = onSelected;
            _isCanSelect = isCanSelect;

            // Computed once here, so children added after Setup do not switch the window out of
            // the empty-parent message.
            _isHaveChild = _parent.childCount > 0;
            _foldOut = new List<Transform>();
            _searchByName = string.Empty;
            _appliedSearchByName = string.Empty;

            _hoverTexture = GUIHelper.GetTextureWithColor(new Color(0, 0, 0, 0.2f));
            _selectTexture = GUIHelper.GetTextureWithColor(new Color(0f, 0f, 1.0f, 0.5f));
            _cannotSelectTexture = GUIHelper.GetTextureWithColor(new Color(1f, 1f, 1f, 0.5f));
        }

        /// <summary>
        /// Closing on focus loss makes the picker behave like a pop-up that dismisses when clicking
        /// elsewhere.
        /// </summary>
        public override void OnLostFocus()
        {
            CloseWindow();
        }

        public override void OnGUI()
        {
            if (_isHaveChild == false)
            {
                EditorGUILayout.BeginVertical("Box");
                GUIHelper.CenterLabel("This parent doesn`t have child`s", EditorStyles.boldLabel);
                EditorGUILayout.EndVertical();
            }
            else
            {
                EditorGUILayout.BeginVertical("Box");

                EditorGUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
                _searchByName = EditorGUILayout.TextField(_searchByName);
                EditorGUILayout.BeginVertical(GUILayout.Width(20));
                GUILayout.Space(-0.5f);
                if (GUILayout.Button("X"))
                {
                    _searchByName = string.Empty;
                    _appliedSearchByName = string.Empty;
                    _selectedObject = null;
                    // Removing keyboard focus from the text field lets it show the cleared value
                    // instead of its own edit buffer.
                    GUI.FocusControl(string.Empty);
                }

                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();

                _scrollPos = EditorGUILayout.BeginScrollView(_scrollPos, "Box");
                // The mode is chosen every frame from the typed text, so clearing the box returns
                // to the tree with its fold state intact.
                if (string.IsNullOrEmpty(_searchByName))
                {
                    ShowObjectHierarchy(_parent);
                }
                else
                {
                    ShowObjectHierarchyByName(_parent);
                }

                EditorGUILayout.EndScrollView();

                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                // Evaluated even with nothing selected, so the predicate must handle null. For
                // example, if it returns (true, _) for null, the footer reads "Select Object
                // first."; if it returns (false, "msg"), it shows "msg".
                var isCanAssignPart = _isCanSelect.Invoke(_selectedObject);

                if (_selectedObject != null && isCanAssignPart.Item1)
                {
                    if (GUILayout.Button("Select"))
                    {
                        _onSelected?.Invoke(_selectedObject);
                        CloseWindow();
                    }
                }
                else
                {
                    if (!isCanAssignPart.Item1)
                    {
                        GUILayout.Label(isCanAssignPart.Item2, EditorStyles.boldLabel);
                    }
                    else
                    {
                        GUILayout.Label("Select Object first.", EditorStyles.boldLabel);
                    }
                }

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndVertical();
            }
        }

        /// <summary>
        /// Draws the direct children of parent, recursing into expanded ones with a further 15px
        /// indent. Children are copied into a list first, and the fold list is updated after each
        /// row from the arrow's toggled value.
        /// </summary>
        private void ShowObjectHierarchy(Transform parent)
        {
            var childCount = parent.childCount;

            var children = new List<Transform>();
            for (var i = 0; i < childCount; i++)
            {
                children.Add(parent.GetChild(i));
            }


            GUILayout.BeginVertical();

            foreach (var child in children)
            {
                if (child.parent != null) //ignore root out side prefab
                {
                    var canSelect = _isCanSelect.Invoke(child);


                    var backRect = EditorGUILayout.BeginVertical();
                    // Shading order: hover tint for selectable unselected rows, a pale overlay for
                    // unselectable ones, and blue for the selected row drawn last.
                    if (Event.current.type == EventType.Repaint && backRect.Contains(Event.current.mousePosition) && child != _selectedObject && canSelect.Item1)
                    {
                        GUI.DrawTexture(backRect, _hoverTexture, ScaleMode.StretchToFill);
                    }

                    if (!canSelect.Item1 && child != _selectedObject)
                    {
                        GUI.DrawTexture(backRect, _cannotSelectTexture, ScaleMode.StretchToFill);
                    }

                    if (child == _selectedObject)
                    {
                        GUI.DrawTexture(backRect, _selectTexture, ScaleMode.StretchToFill);
                    }


                    var isOpen = IsEntryOpen(child);

                    EditorGUILayout.BeginHorizontal();
                    if (child.childCount > 0)
                    {
                        EditorGUILayout.BeginHorizontal();
                        GUILayout.Space(15);
                        // The arrow only flips the local value; it is stored in or removed from
                        // _foldOut after the row is drawn.
                        if (GUILayout.Button(isOpen ? "▼" : "▶", EditorStyles.label, GUILayout.Width(10)))
                        {
                            isOpen = !isOpen;
                        }

                        GUILayout.Space(2);
                        // Clicking the selected name again deselects it; otherwise it becomes the
                        // selection.
                        if (GUILayout.Button(child.name, EditorStyles.label))
                        {
                            if (_selectedObject == child)
                                _selectedObject = null;
                            else
                                _selectedObject = child;
                        }

                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        EditorGUILayout.BeginHorizontal();
                        // Leaves get 30px, which is about the 15px indent plus the 10px arrow and
                        // 2px gap of rows with children, so names line up.
                        GUILayout.Space(30);
                        if (GUILayout.Button(child.name, EditorStyles.label))
                        {
                            if (_selectedObject == child)
                                _selectedObject = null;
                            else
                                _selectedObject = child;
                        }

                        EditorGUILayout.EndHorizontal();
                    }

                    EditorGUILayout.EndHorizontal();
                    EditorGUILayout.EndVertical();

                    if (isOpen)
                    {
                        if (!_foldOut.Contains(child)) _foldOut.Add(child);

                        // The recursion is guarded to run only for a transform that is still a
                        // direct child of the parent being drawn.
                        if (child.parent == parent)
                        {
                            EditorGUILayout.BeginHorizontal();
                            GUILayout.Space(15);
                            ShowObjectHierarchy(child);
                            EditorGUILayout.EndHorizontal();
                        }
                    }
                    else
                    {
                        if (_foldOut.Contains(child))
                            _foldOut.Remove(child);
                    }
                }
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Searches all descendants, including inactive ones and the parent itself since
        /// GetComponentsInChildren includes the root, for names containing the text in any letter
        /// case. For example, "arm" matches both "LeftArm" and "Armature". Results are shown as a
        /// flat list with a 10px indent.
        /// </summary>
        private void ShowObjectHierarchyByName(Transform parent)
        {
            if (_appliedSearchByName != _searchByName)
            {
                _appliedSearchByName = _searchByName;
                // A changed query clears the selection, so a picked object hidden by the new
                // filter cannot stay selected.
                _selectedObject = null;
            }

            var children = parent.GetComponentsInChildren<Transform>(true).ToList().Where(x => x.name.ToLower().Contains(_appliedSearchByName.ToLower())).ToList();

            // ToList never returns null, so in practice only an empty result reaches the "Not
            // found." branch.
            if (children == null || children.Count <= 0)
            {
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label("Not found.");
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }
            else
            {
                GUILayout.BeginVertical();

                foreach (var child in children)
                {
                    var canSelect = _isCanSelect.Invoke(child);

                    var backRect = EditorGUILayout.BeginVertical();
                    if (Event.current.type == EventType.Repaint && backRect.Contains(Event.current.mousePosition) && child != _selectedObject && canSelect.Item1)
                    {
                        GUI.DrawTexture(backRect, _hoverTexture, ScaleMode.StretchToFill);
                    }

                    if (!canSelect.Item1 && child != _selectedObject)
                    {
                        GUI.DrawTexture(backRect, _cannotSelectTexture, ScaleMode.StretchToFill);
                    }

                    if (child == _selectedObject)
                    {
                        GUI.DrawTexture(backRect, _selectTexture, ScaleMode.StretchToFill);
                    }

                    EditorGUILayout.BeginHorizontal();
                    GUILayout.Space(10);
                    if (GUILayout.Button(child.name, EditorStyles.label))
                    {
                        if (_selectedObject == child)
                            _selectedObject = null;
                        else
                            _selectedObject = child;
                    }

                    EditorGUILayout.EndHorizontal();
                    EditorGUILayout.EndVertical();
                }

                GUILayout.EndVertical();
            }
        }

        /// <summary>
        /// A linear search of _foldOut, run once per drawn tree row.
        /// </summary>
        private bool IsEntryOpen(Transform t)
        {
            return _foldOut.Contains(t);
        }
    }
}
