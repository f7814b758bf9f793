/*
 * Custom Unity inspector for a BuildingItemConfig component. OnEnable stamps the target with the
 * building-item bundle type and the current stereo rendering path, then refreshes model info,
 * drops unconnected interactions and checks import settings. DrawGUI draws four sections in order:
 * inventory category, validation mode, simplified LOD object and the interaction list. Any GUI
 * change re-runs model info detection. New interactions come from an inline add form driven by
 * _isAddInteraction and _addedInteractionType, and interaction objects are picked in a separate
 * selection window whose callback fills _selectedObj. BuildAndUploadWindow runs up to three
 * confirmation dialogs before handing off to the base upload.
 */
using System;
using System.Collections.Generic;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.AssetBundleConfig
{
    /// <summary>
    ///     Class in charge of editor inspector for building item.
    /// </summary>
    [CustomEditor(typeof(BuildingItemConfig))]
    public class BuildingItemConfigEditor : AssetBundleConfigEditorBase<BuildingItemConfig>
    {
        #region Properties

        /// <summary>
        /// Small warning icon loaded in OnEnable, shown next to interactions whose setup is
        /// incomplete, with the reason as its tooltip.
        /// </summary>
        private Texture _warningIcon;

        /// <summary>
        /// Individual interaction for all selects.
        /// </summary>
        private BuildingInteractionObject _selectedObj;
        #endregion

        #region Private methods

        /// <summary>
        /// Called when the object becomes enabled and active.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            _target.BundleType = BundleObjectType.BUILDING_ITEM;
            // Stores the player setting's stereo rendering path on the target as an int, refreshed
            // each time the inspector is enabled.
            _target.RenderingPath = (int) PlayerSettings.stereoRenderingPath;
            _warningIcon = EditorGUIUtility.Load("Warning@2x.png") as Texture2D;
            // Makes GeneralInfo non-null before the detection and check calls that follow.
            if (_target.GeneralInfo == null) _target.GeneralInfo = new DTO.BundleObject.ModelGeneralInfo();
            _target.DetectModelGeneralInfo();
            _target.ClearUnconnectedInteractions();
            _target.CheckImportSettings();
        }

        /// <summary>
        /// This function is called when the behaviour becomes disabled or inactive.
        /// </summary>
        public override void OnDisable()
        {
        }

        /// <summary>
        /// Drow building item inspector gui.
        /// </summary>
        public override void DrawGUI()
        {
            // Sections are drawn top to bottom, each separated by a spaced horizontal slider line.
            DrawGeneral();
            GUILayout.Space(10f);
            EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
            GUILayout.Space(10f);
            DrawResolutionSettings();
            GUILayout.Space(10f);
            EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
            GUILayout.Space(10f);
            DrawLodSetup();
            GUILayout.Space(10f);
            EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
            GUILayout.Space(10f);
            DrawItemInteraction();

            // GUI.changed is set by any control edited in this pass, so changing the category,
            // validation mode, LOD object or interactions re-detects the model info.
            if (GUI.changed) 
            {
                CheckBuildingItem();
            }
        }

        /// <summary>
        /// Method called when pressed build and upload button.
        /// </summary>
        public override void BuildAndUploadWindow()
        {
            // Each of the three checks shows an Ok/Cancel dialog: Cancel returns before the base
            // upload runs, and Ok moves on to the next check.
            if (!_target.IsAllInteractionSetupDone())
            {
                if (!EditorUtility.DisplayDialog("Warning", "Interactions are not setup correctly. Are you sure that you want to continue?", "Ok", "Cancel"))
                {
                    return;
                }
            }

            // A null or empty list of flagged materials skips this warning entirely.
            if (_target.WarningPropertiesMaterialNames != null && _target.WarningPropertiesMaterialNames.Count > 0)
            {
                // Names are joined with quote, comma, quote inside outer quotes, so materials A
                // and B read as "A", "B".
                if (!EditorUtility.DisplayDialog("Warning", $"Materials: \"{string.Join("\", \"", _target.WarningPropertiesMaterialNames.ToArray())}\" using shaders which don't have properties like: \"{string.Join("\", \"", _target.SnippetProperties)}\", to make snippets on parcels. Snippets could be created with defects. Are you sure that you want to continue?", "Ok", "Cancel"))
                {
                    return;
                }
            }

            if (_target.CheckLongAnimations())
            {
                if (!EditorUtility.DisplayDialog("Warning", "Keep in mind, building item with long animations increase parcel uploading time where item placed.", "Ok", "Cancel"))
                {
                    return;
                }
            }

            base.BuildAndUploadWindow();
        }

        /// <summary>
        /// Called when are anything changed.
        /// </summary>
        private void CheckBuildingItem()
        {
            _target.DetectModelGeneralInfo();
        }

        /// <summary>
        /// Method call for draw general building info and prop.
        /// </summary>
        private void DrawGeneral()
        {
            // EnumPopup returns a plain Enum, so the result is cast back to the category type.
            _target.InventoryCategory = (SDKInventoryCategory)EditorGUILayout.EnumPopup("Inventory Category", _target.InventoryCategory);
            GUILayout.Space(10f);
            EditorGUILayout.HelpBox("If your texturing beyond the range of 0..1 for UV, snippets could be created with defects.", MessageType.Info);
        }

        /// <summary>
        /// Method call for draw resolution settings.
        /// </summary>
        private void DrawResolutionSettings()
        {
            EditorGUILayout.HelpBox("You can allow 4k resolution for textures, but it's affect on price calculating. Select it only if you need 4k textures.", MessageType.Info);
            _target.ValidationMode = (BuildingItemValidationMode)EditorGUILayout.EnumPopup("Validation mode", _target.ValidationMode);
        }

        /// <summary>
        /// Method call for draw lod setting.
        /// </summary>
        private void DrawLodSetup()
        {
            EditorGUILayout.BeginVertical("Box");
            // The foldout flag is passed by ref, so the open or closed state is kept on the target
            // rather than in the editor.
            GUIHelper.DrawOpenButton("Simplified LOD object:", ref _target.IsOpenSimplifiedLOD, EditorStyles.boldLabel);
            if (_target.IsOpenSimplifiedLOD)
            {
                GUILayout.Space(5f);
                EditorGUILayout.HelpBox("You need to use object with one mesh and material and it shouldn't be more than 1000 polygons.", MessageType.Info);
                GUILayout.Space(5f);
                // Scene objects are allowed, so any Transform in the scene can be dropped into the
                // field.
                var lodObject = (Transform) EditorGUILayout.ObjectField("LOD object", _target.LODObject, typeof(Transform), true);
                if (lodObject != null)
                {
                    // Only a direct child of the config's own transform is accepted. A grandchild
                    // or an unrelated object logs an error and clears the LOD. While a valid child
                    // stays assigned, SetupLodObject runs on every draw of this open section.
                    if (lodObject.parent != null && lodObject.parent.Equals(_target.transform))
                    {
                        _target.SetupLodObject(lodObject);
                    }
                    else
                    {
                        Debug.LogError("You need to select child gameobject relatively gameobject with building config.");
                        _target.ClearLodObject();
                    }
                }
                else
                {
                    // Emptying the field clears the LOD object on the target.
                    _target.ClearLodObject();
                }
            }
            EditorGUILayout.EndVertical();
        }
        

        /// <summary>
        /// Method call for draw building interaction objects.
        /// </summary>
        private void DrawItemInteraction()
        {
            EditorGUILayout.BeginVertical("Box");

            // Show or open interaction
            EditorGUILayout.BeginHorizontal();
            GUIHelper.DrawOpenButton("Interactions:", ref _target.IsOpenInteractions, EditorStyles.boldLabel);
            // The warning icon appears only while the section is collapsed, because the expanded
            // list shows a warning on each interaction itself.
            if (!_target.IsOpenInteractions && !_target.IsAllInteractionSetupDone()) GUILayout.Label(new GUIContent(_warningIcon, "Some interaction was not yet setup!"), GUILayout.Width(20), GUILayout.Height(20));
            EditorGUILayout.EndHorizontal();
            if (_target.IsOpenInteractions)
            {
                GUILayout.Space(5f);
                // With no interactions, only the add form is shown.
                if (_target.IsEmptyInteractions())
                {
                    AddInteractionObj();
                }
                else
                {
                    // While the add form is open, the existing interactions are not drawn.
                    EditorGUILayout.BeginVertical();

                    // Draw interactions
                    if (!_isAddInteraction)    
                        for (int i = 0; i < _target.InteractionsObj.Count; i++)
                        {
                            var interactionObj = DrawInteraction(_target.InteractionsObj[i]);
                            // A null result means the X button was pressed. The entry is removed
                            // and the loop stops, so the shifted indices are not walked in the
                            // same pass, and the remaining entries reappear on the next repaint.
                            if (interactionObj == null)
                            {
                                _target.InteractionsObj.RemoveAt(i);
                                break;
                            }

                            // Writes the returned object back so the list holds what
                            // DrawInteraction handed back.
                            _target.InteractionsObj[i] = interactionObj;
                        }

                    // Draw add interaction button
                    AddInteractionObj();
                    EditorGUILayout.EndVertical();
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Draw interaction.
        /// </summary>
        public BuildingInteractionObject DrawInteraction(BuildingInteractionObject interactionObj)
        {
            // Draws one interaction as a box: a read-only object field, an optional warning icon,
            // an Edit or Select button, and a remove button. It returns null when removal was
            // requested.
            EditorGUILayout.BeginVertical("Box");

            EditorGUILayout.BeginHorizontal();
            // The disabled group makes the field display-only, so the object can only be set
            // through the Select window.
            EditorGUI.BeginDisabledGroup(true);
            interactionObj.InteractionObj = (GameObject)EditorGUILayout.ObjectField("", interactionObj.InteractionObj, typeof(GameObject), true);
            EditorGUI.EndDisabledGroup();
            // Validate yields a pair of success flag and message, and the message becomes the
            // warning icon's tooltip.
            var validation = interactionObj.Validate();
            if (!validation.Item1)
            {
                GUILayout.Label(new GUIContent(_warningIcon, validation.Item2), GUILayout.Width(20), GUILayout.Height(20));
            }
            EditorGUILayout.BeginVertical(GUILayout.Width(60));
            GUILayout.FlexibleSpace();

            // An interaction that already has an object offers Edit, which opens the interaction
            // config window. Otherwise it offers Select to pick one.
            if (interactionObj.IsHaveInteractionObj())
            {
                if (GUILayout.Button(new GUIContent("Edit", "Edit interaction config")))
                {
                    interactionObj.EditObj();
                    var buildingInteractionWindow = WindowGenerator.GenerateWindow(WindowType.BUILDING_INTERACTION) as BuildingInteractionWindow;
                    buildingInteractionWindow.Setup(interactionObj.InteractionConfig);
                }
            }
            else
            {
                if (GUILayout.Button(new GUIContent("Select", "Select interaction object")))
                {
                    // Remembers which interaction the selection window is filling, so OnSelected
                    // knows where to write. If another Select is clicked later, the last one wins.
                    _selectedObj = interactionObj;
                    var selectObjectWindow = WindowGenerator.GenerateWindow(WindowType.SELECT_OBJECT) as SelectObjectWindow;
                    // The selection window is rooted at the config's transform, and IsCanSelect
                    // filters out transforms that already carry an interaction.
                    selectObjectWindow.Setup(_target.transform, OnSelected, IsCanSelect);
                }
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(GUILayout.Width(20));
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(new GUIContent("X", "Remove interaction")))
            {
                // The early return closes the inner vertical, the horizontal and the outer box
                // groups opened above, keeping Begin and End calls balanced for IMGUI layout.
                interactionObj?.DeleteObj();
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndVertical();
                return null;
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();

            return interactionObj;
        }

        /// <summary>
        /// Check if select able.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public (bool, string) IsCanSelect(Transform arg)
        {
            // Rejects a transform the target reports as already holding an interaction, and gives
            // the reason shown by the selection window.
            if(_target.IsContainsInteractionObj(arg))
                return (false, "Can`t select this object, because it`s contains interaction.");
            return (true, string.Empty);
        }
        /// <summary>
        /// Called when an new object is selected.
        /// </summary>
        /// <param name="obj"></param>
        private void OnSelected(Transform obj)
        {
            // Ignores the callback if no Select button has set a pending interaction.
            if (_selectedObj == null)
                return;
            _selectedObj.SelectObj(obj.gameObject);
        }

        /// <summary>
        /// Method call for draw interaction object.
        /// </summary>
        private void AddInteractionObj()
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // The form has two states: a single Add Interaction button, or a type picker with
            // confirm and cancel buttons once that button has been pressed.
            if (!_isAddInteraction)
            {
                if (GUILayout.Button("Add Interaction", GUILayout.Width(120)))
                {
                    _isAddInteraction = true;
                }
            }
            else
            {
                EditorGUILayout.BeginVertical();

                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label("Select interaction type:");
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                _addedInteractionType = (BuildingInteractionType)EditorGUILayout.EnumPopup(_addedInteractionType, GUILayout.Width(120));
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Add Interaction", GUILayout.Width(120)))
                {
                    // NONE is rejected with a warning. The early return closes the two horizontal
                    // groups and the vertical group still open at this point, so layout stays
                    // balanced.
                    if (_addedInteractionType == BuildingInteractionType.NONE)
                    {
                        Debug.LogWarning("Can`t add interaction. Please select interaction type.");
                        EditorGUILayout.EndHorizontal();
                        EditorGUILayout.EndVertical();
                        EditorGUILayout.EndHorizontal();
                        return;
                    }
                    // Closing the form here lets the interaction list draw again on the next pass.
                    _isAddInteraction = false;

                    // The list is created on first use, so a target with a null list can still
                    // take its first interaction.
                    if (_target.InteractionsObj == null)
                        _target.InteractionsObj = new List<BuildingInteractionObject>();
                    _target.InteractionsObj.Add(new BuildingInteractionObject(_addedInteractionType));
                }

                GUILayout.Space(5f);

                if (GUILayout.Button("Cancel", GUILayout.Width(120)))
                {
                    // Cancel only closes the form, and the chosen type is kept for the next time
                    // it opens.
                    _isAddInteraction = false;
                }
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.EndVertical();
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        #endregion

        #region Add interaction

        /// <summary>
        /// Is add interaction from dropdown.
        /// </summary>
        private bool _isAddInteraction;

        /// <summary>
        /// Interaction type which will be added from dropdown.
        /// </summary>
        private BuildingInteractionType _addedInteractionType;

        #endregion
    }
}
