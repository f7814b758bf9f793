/*
 * Draws the editor panel and scene gizmos for setting up a door interaction, which is either off
 * or rotation-based. OnInit binds the config and makes the config's own object the door.
 * OnEditorGUI then rebuilds the 2D and VR sections on every pass: it checks components, opens
 * selection windows, and clears any settings whose prerequisites are gone. The 2D and VR setup
 * panels are flags stored on the config, and opening one closes the other. The scene pass draws
 * the VR arc only while the VR panel is open, and it turns the real door to face the visualised
 * hand position.
 */
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.CustomElement;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.EditorSDK.Windows;
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.BuildingInteraction
{
    public class DoorInteractionConfigEditor : BuildingInteractionEditorBase
    {
        /// <summary>
        /// Config being edited; every draw method reads and writes its fields directly, so OnInit
        /// must run before any GUI call.
        /// </summary>
        private DoorInteractionConfig _interactionConfig = null;

        /// <summary>
        /// Slider state object for the 2D rotation angle, created in OnInit.
        /// </summary>
        private CustomSliderField _doorRotationAngleValue = null;

        /// <summary>
        /// VR slider state objects, each bound to one config field: Offset, OpenAngle, CloseAngle,
        /// DoorOffset and Visualise, in that order.
        /// </summary>
        private CustomSliderField _VROffset = null;
        private CustomSliderField _VROpenAngle = null;
        private CustomSliderField _VRCloseAngle = null;
        private CustomSliderField _VRDoorOffset = null;
        private CustomSliderField _VRVisualise = null;

        public override void OnInit(BuildingInteractionConfigBase interactionConfig)
        {
            // Callers must pass a DoorInteractionConfig: the as-cast yields null for other types,
            // and the next line dereferences the result.
            _interactionConfig = interactionConfig as DoorInteractionConfig;
            // The door is the config's own object, reassigned on every init, so the rotation set
            // in DrawArc and the collider added below act on that same object.
            _interactionConfig.DoorTransform = _interactionConfig.transform;

            _doorRotationAngleValue = new CustomSliderField();

            _VROffset = new CustomSliderField();
            _VROpenAngle = new CustomSliderField();
            _VRCloseAngle = new CustomSliderField();
            _VRDoorOffset = new CustomSliderField();
            _VRVisualise = new CustomSliderField();
        }

        public override void OnEditorGUI()
        {
            DrawDoorOpening();
        }

        public override void OnSceneEditorGUI()
        {
            DoorSceneGUI();
        }

        private void DrawDoorOpening()
        {
            EditorGUILayout.LabelField("Setup door opening:", EditorStyles.boldLabel);

            GUILayout.Space(10);

            // The opening type is read, edited and written back before the switch, so the branch
            // taken reflects this pass's choice.
            DoorOpeningType doorOpeningType = _interactionConfig.DoorOpeningType;

            doorOpeningType = (DoorOpeningType)EditorGUILayout.EnumPopup("Door Opening Type", doorOpeningType);

            _interactionConfig.DoorOpeningType = doorOpeningType;

            GUILayout.Space(5);

            switch (_interactionConfig.DoorOpeningType)
            {
                case DoorOpeningType.ROTATION:

                    // DoorTransform is set in OnInit, so this is normally non-null; when it is
                    // null, all door settings are cleared instead.
                    if(_interactionConfig.DoorTransform != null)
                    {
                        GUILayout.Space(20);

                        EditorGUILayout.LabelField("2D mode:", EditorStyles.boldLabel);

                        // This hint is shown only while no mesh has been chosen.
                        if(_interactionConfig.DoorMeshTransform == null)
                        {
                            GUILayout.Space(5);

                            EditorGUILayout.HelpBox("You need to have one mesh, material and collider on this gameobject for interaction in 2D mode. " +
                                "Otherwise you can select child gameobject with this requirements.", MessageType.Info);

                            GUILayout.Space(5);
                        }

                        // When the door object itself has exactly one renderer, one material and
                        // one collider, it wins over any selected child and is reassigned as the
                        // mesh on every pass.
                        if (CheckIfDoorComponentsIsValid(_interactionConfig.DoorTransform))
                        {
                            _interactionConfig.DoorMeshTransform = _interactionConfig.DoorTransform;
                        }
                        else
                        {
                            // Reached when the full check fails; if the renderer and material rule
                            // still holds, the collider count is what is off. The button then adds
                            // a MeshCollider to the config object, which is the door object since
                            // OnInit.
                            if (CheckIfDoorComponentsIsValidWithoutCollider(_interactionConfig.DoorTransform))
                            {
                                if (GUILayout.Button(new GUIContent("Add collider on this gameobject", "")))
                                {
                                    _interactionConfig.gameObject.AddComponent<MeshCollider>();

                                    _interactionConfig.DoorMeshTransform = _interactionConfig.DoorTransform;
                                }
                            }

                            GUILayout.Space(10);

                            EditorGUILayout.HelpBox("Select child gameobject with requirements:", MessageType.Info);

                            GUILayout.Space(5);

                            // Child selection is offered whether or not the add-collider button
                            // was shown.
                            DrawDoorMeshSelection();
                        }

                        // The 2D setup box appears only once a mesh is known; otherwise the 2D
                        // state is reset.
                        if (_interactionConfig.DoorMeshTransform != null)
                        {
                            GUILayout.Space(10);

                            EditorGUILayout.HelpBox("You need to setup \"Door rotation angle\" and check opened state via toggle button.", MessageType.Info);

                            GUILayout.Space(5);

                            EditorGUILayout.BeginVertical("Box");

                            // The ref flag is handed to GUIHelper.DrawOpenButton and decides below
                            // whether the setup controls are drawn.
                            GUIHelper.DrawOpenButton("Setup:", ref _interactionConfig.IsVisualise2DMode, EditorStyles.miniBoldLabel);

                            if (_interactionConfig.IsVisualise2DMode)
                            {
                                // Opening the 2D setup closes the VR setup, so only one
                                // visualisation drives the door at a time.
                                _interactionConfig.IsVisualiseVRMode = false;

                                // The slider range keeps Angle between 0 and 360 degrees.
                                _doorRotationAngleValue.DrawSliderField(ref _interactionConfig.Angle, "Door Rotation Angle", 0, 360);

                                GUILayout.Space(10);

                                _interactionConfig.IsDoorOpened2DMode = EditorGUILayout.Toggle("Is door opened", _interactionConfig.IsDoorOpened2DMode);

                                EditorGUILayout.HelpBox("0 - closed, 1 - opened", MessageType.Info);
                            }

                            EditorGUILayout.EndVertical();
                        }
                        else
                        {
                            ClearDoor2DSettings();
                        }

                        // The mesh is rechecked on every pass. A null mesh, or one that has lost
                        // its renderer, material or collider, wipes the 2D settings, including a
                        // child picked earlier.
                        if (!CheckIfDoorComponentsIsValid(_interactionConfig.DoorMeshTransform))
                        {
                            ClearDoor2DSettings();
                        }

                        GUILayout.Space(20);

                        EditorGUILayout.LabelField("VR mode:", EditorStyles.boldLabel);

                        GUILayout.Space(5);

                        EditorGUILayout.HelpBox("Select door handle:", MessageType.Info);

                        GUILayout.Space(5);

                        // The VR section depends only on a handle being chosen, not on the 2D
                        // mesh.
                        DrawDoorHandleSelection();

                        if (_interactionConfig.DoorHandleTransform != null)
                        {
                            GUILayout.Space(10);

                            EditorGUILayout.HelpBox("You need to setup door opening angle and how door rotation depends from \"User Hand\" label. " +
                                "Use \"Visualise\" for changing \"User Hand\" label position for display it. " +
                                "For setup door you need to use \"Scene\" window.", MessageType.Info);

                            GUILayout.Space(5);

                            EditorGUILayout.BeginVertical("Box");

                            GUIHelper.DrawOpenButton("Setup:", ref _interactionConfig.IsVisualiseVRMode, EditorStyles.miniBoldLabel);

                            if (_interactionConfig.IsVisualiseVRMode)
                            {
                                // This mirrors the 2D rule: opening the VR setup closes 2D, which
                                // also sends the call after the switch down its reset path.
                                _interactionConfig.IsVisualise2DMode = false;

                                // Offset, OpenAngle and DoorOffset are degrees. CloseAngle and
                                // Visualise are 0 to 1 fractions of OpenAngle, as DrawArc uses
                                // them.
                                _VROffset.DrawSliderField(ref _interactionConfig.Offset, "Offset", 0, 360);

                                GUILayout.Space(5);

                                _VROpenAngle.DrawSliderField(ref _interactionConfig.OpenAngle, "OpenAngle", 0, 360);

                                GUILayout.Space(5);

                                _VRCloseAngle.DrawSliderField(ref _interactionConfig.CloseAngle, "CloseAngle", 0, 1);

                                GUILayout.Space(5);

                                _VRDoorOffset.DrawSliderField(ref _interactionConfig.DoorOffset, "DoorOffset", 0, 360);

                                GUILayout.Space(5);

                                _VRVisualise.DrawSliderField(ref _interactionConfig.Visualise, "Visualise", 0, 1);
                            }

                            EditorGUILayout.EndVertical();
                        }
                        else
                        {
                            // Without a handle, every VR value is zeroed and the VR panel is
                            // closed.
                            ClearDoorVRSettings();
                        }
                    }
                    else
                    {
                        // Without a door transform nothing can be configured, so the rotation and
                        // both the 2D and VR state are wiped.
                        ClearDoorSettings();
                    }
                    break;

                case DoorOpeningType.NONE:

                    // Choosing no opening type resets the rotation and clears both modes on every
                    // pass.
                    ClearDoorSettings();
                    break;

            }

            // After the switch, an open 2D preview asks the config to update its rotation value;
            // in every other case the rotation value is reset.
            if(_interactionConfig.IsVisualise2DMode)
                _interactionConfig?.UpdateRotationValue();
            else
                _interactionConfig.ResetRotationValue();
        }

        /// <summary>
        /// Draws a disabled object field showing the door mesh, plus Select or Edit and remove
        /// buttons. Because the field is disabled, the mesh changes only through the selection
        /// window or the X button.
        /// </summary>
        public void DrawDoorMeshSelection()
        {
            EditorGUILayout.BeginVertical("Box");

            EditorGUILayout.BeginHorizontal();

            EditorGUI.BeginDisabledGroup(true);

            _interactionConfig.DoorMeshTransform = (Transform)EditorGUILayout.ObjectField("", _interactionConfig.DoorMeshTransform, typeof(Transform), true);

            EditorGUI.EndDisabledGroup();

            EditorGUILayout.BeginVertical(GUILayout.Width(60));

            if (_interactionConfig.DoorMeshTransform != null)
            {
                if (GUILayout.Button(new GUIContent("Edit", "Edit door mesh")))
                {
                    // Both buttons open the same window with the door transform, the selection
                    // callback and the validator; they differ only in label.
                    SelectObjectWindow selectObjectWindow = WindowGenerator.GenerateWindow(WindowType.SELECT_OBJECT) as SelectObjectWindow;

                    selectObjectWindow.Setup(_interactionConfig.DoorTransform, OnSelectedDoorMesh, IsCanSelectDoorMesh);
                }
            }
            else
            {
                if (GUILayout.Button(new GUIContent("Select", "Select door mesh")))
                {
                    SelectObjectWindow selectObjectWindow = WindowGenerator.GenerateWindow(WindowType.SELECT_OBJECT) as SelectObjectWindow;

                    selectObjectWindow.Setup(_interactionConfig.DoorTransform, OnSelectedDoorMesh, IsCanSelectDoorMesh);
                }
            }
                

            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(GUILayout.Width(20));

            if (GUILayout.Button(new GUIContent("X", "Remove door mesh")))
            {
                // Removes the mesh reference, and the 2D settings are cleared with it.
                _interactionConfig.DoorMeshTransform = (Transform)EditorGUILayout.ObjectField("", null, typeof(Transform), true);

                ClearDoor2DSettings();
            }

            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Counts the MeshRenderer components, the distinct non-null shared materials across them,
        /// and the Collider components on this object; all three must be exactly one, and a null
        /// transform fails. Example: one renderer with materials A, A and null plus one BoxCollider
        /// passes, because duplicates and nulls are skipped. Adding a distinct material B makes it
        /// fail.
        /// </summary>
        public bool CheckIfDoorComponentsIsValid(Transform doorTransform)
        {
            if (doorTransform == null)
                return false;

            MeshRenderer[] meshRenderers = doorTransform.gameObject.GetComponents<MeshRenderer>();

            List<Material> materials = new List<Material>();

            foreach (MeshRenderer item in meshRenderers)
            {
                foreach (Material mat in item.sharedMaterials)
                {
                    if (mat == null || materials.Contains(mat))
                    {
                        continue;
                    }

                    materials.Add(mat);
                }
            }

            Collider[] colliders = doorTransform.gameObject.GetComponents<Collider>();

            if (meshRenderers.Length == 1 && materials.Count == 1 && colliders.Length == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same renderer and material rule as CheckIfDoorComponentsIsValid but ignores
        /// colliders. It is called only after the full check has failed, so true there means the
        /// collider count is what is off.
        /// </summary>
        public bool CheckIfDoorComponentsIsValidWithoutCollider(Transform doorTransform)
        {
            if (doorTransform == null)
                return false;

            MeshRenderer[] meshRenderers = doorTransform.gameObject.GetComponents<MeshRenderer>();

            List<Material> materials = new List<Material>();

            foreach (MeshRenderer item in meshRenderers)
            {
                foreach (Material mat in item.sharedMaterials)
                {
                    if (mat == null || materials.Contains(mat))
                    {
                        continue;
                    }

                    materials.Add(mat);
                }
            }

            if (meshRenderers.Length == 1 && materials.Count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validator for the selection window. The flag comes from the full component check, and
        /// the message is returned alongside it whatever the result.
        /// </summary>
        public (bool, string) IsCanSelectDoorMesh(Transform arg)
        {
            return (CheckIfDoorComponentsIsValid(arg), "You need to have one mesh renderer, one material and one collider on door object");
        }

        /// <summary>
        /// Selection callback. The choice is rechecked on the next GUI pass: it is replaced if the
        /// door object itself qualifies, and cleared if it stops passing the check.
        /// </summary>
        private void OnSelectedDoorMesh(Transform obj)
        {
            _interactionConfig.DoorMeshTransform = obj;
        }

        /// <summary>
        /// Uses the same layout as DrawDoorMeshSelection, for the handle that enables the VR
        /// section.
        /// </summary>
        public void DrawDoorHandleSelection()
        {
            EditorGUILayout.BeginVertical("Box");

            EditorGUILayout.BeginHorizontal();

            EditorGUI.BeginDisabledGroup(true);

            _interactionConfig.DoorHandleTransform = (Transform)EditorGUILayout.ObjectField("", _interactionConfig.DoorHandleTransform, typeof(Transform), true);

            EditorGUI.EndDisabledGroup();

            EditorGUILayout.BeginVertical(GUILayout.Width(60));

            if (_interactionConfig.DoorHandleTransform != null)
            {
                if (GUILayout.Button(new GUIContent("Edit", "Edit door handle")))
                {
                    SelectObjectWindow selectObjectWindow = WindowGenerator.GenerateWindow(WindowType.SELECT_OBJECT) as SelectObjectWindow;

                    selectObjectWindow.Setup(_interactionConfig.DoorTransform, OnSelectedDoorHandle, IsCanSelectDoorHandle);
                }
            }
            else
            {
                if (GUILayout.Button(new GUIContent("Select", "Select door handle")))
                {
                    SelectObjectWindow selectObjectWindow = WindowGenerator.GenerateWindow(WindowType.SELECT_OBJECT) as SelectObjectWindow;

                    selectObjectWindow.Setup(_interactionConfig.DoorTransform, OnSelectedDoorHandle, IsCanSelectDoorHandle);
                }
            }


            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(GUILayout.Width(20));

            if (GUILayout.Button(new GUIContent("X", "Remove door handle")))
            {
                _interactionConfig.DoorHandleTransform = (Transform)EditorGUILayout.ObjectField("", null, typeof(Transform), true);

                ClearDoorVRSettings();
            }

            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Any transform is accepted as a handle.
        /// </summary>
        public (bool, string) IsCanSelectDoorHandle(Transform arg)
        {
            return (true, string.Empty);
        }

        private void OnSelectedDoorHandle(Transform obj)
        {
            // The handle's local position is recorded at selection time, before the transform is
            // stored as the handle.
            _interactionConfig.StartDoorHandlePosition = obj.localPosition;

            _interactionConfig.DoorHandleTransform = obj;
        }

        /// <summary>
        /// Used when no door opening applies: the rotation is reset first, then the 2D and VR state
        /// are cleared.
        /// </summary>
        private void ClearDoorSettings()
        {
            _interactionConfig.ResetRotationValue();

            ClearDoor2DSettings();

            ClearDoorVRSettings();
        }

        /// <summary>
        /// Returns every 2D field to its default and drops the mesh reference.
        /// </summary>
        private void ClearDoor2DSettings()
        {
            _interactionConfig.IsVisualise2DMode = false;

            _interactionConfig.DoorMeshTransform = null;

            _interactionConfig.IsDoorOpened2DMode = false;

            _interactionConfig.Angle = 0;
        }

        private void ClearDoorVRSettings()
        {
            _interactionConfig.IsVisualiseVRMode = false;

            _interactionConfig.DoorHandleTransform = null;

            _interactionConfig.Offset = 0;

            _interactionConfig.OpenAngle = 0;

            _interactionConfig.CloseAngle = 0;

            _interactionConfig.DoorOffset = 0;

            _interactionConfig.Visualise = 0;
        }

        #region SceneEditor
        /// <summary>
        /// The arc is drawn only while the VR setup panel is open.
        /// </summary>
        private void DoorSceneGUI()
        {
            if (_interactionConfig.IsVisualiseVRMode)
            {
                DrawArc();
            }

        }

        /// <summary>
        /// Label style for gizmo text, rebuilt on each DrawArc call: bold, centred, cyan and
        /// shifted 10 pixels left.
        /// </summary>
        private GUIStyle handLabel;

        private void DrawArc()
        {
            handLabel = new GUIStyle("label")
            {
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleCenter,
                contentOffset = new Vector2(-10f, 0f),
            };

            handLabel.normal.textColor = Color.cyan;

            // GetPointByAngle returns unit vectors, and TransformDirection ignores scale, so with
            // radius 1 every line ends on the arc edge.
            float radius = 1;
            float angle = _interactionConfig.OpenAngle;

            // Angle directions are rotated into the space of this parent and then placed at the
            // door's pivot.
            Transform posTransform = _interactionConfig.InteractionObj.InteractionObj.transform.parent;

            Vector3 doorPosition = _interactionConfig.DoorTransform.position;

            // Every angle adds Offset, and CloseAngle and Visualise scale OpenAngle. Example:
            // Offset 90, OpenAngle 120, Visualise 0.5 and CloseAngle 0.25 give a start of 90, a
            // close of 120, a hand of 150 and an open of 210 degrees.
            var startDirection = GetPointByAngle(_interactionConfig.Offset);
            var openDirection = GetPointByAngle(_interactionConfig.OpenAngle + _interactionConfig.Offset);
            float handAngle = _interactionConfig.Visualise * _interactionConfig.OpenAngle + _interactionConfig.Offset;
            var handDirection = GetPointByAngle(handAngle);
            float closeAngle = _interactionConfig.CloseAngle * _interactionConfig.OpenAngle + _interactionConfig.Offset;
            var closeDirection = GetPointByAngle(closeAngle);

            Vector3 startPoint = posTransform.TransformDirection(startDirection) + doorPosition;
            Vector3 openPoint = posTransform.TransformDirection(openDirection) + doorPosition;
            Vector3 handPoint = posTransform.TransformDirection(handDirection) + doorPosition;
            Vector3 closePoint = posTransform.TransformDirection(closeDirection) + doorPosition;

            Handles.color = new Color(1, 1, 1, 0.1f);

            // A faint sector covers the full opening, sweeping OpenAngle degrees from the start
            // line.
            Handles.DrawSolidArc(doorPosition, _interactionConfig.DoorTransform.up, startPoint - _interactionConfig.DoorTransform.position, angle, radius);

            Handles.color = new Color(1, 1, 1, 0.5f);

            // A brighter sector spans from the close point to the hand, handAngle minus closeAngle
            // degrees; that is 30 in the example. The value goes negative when Visualise is below
            // CloseAngle.
            Handles.DrawSolidArc(doorPosition, _interactionConfig.DoorTransform.up, closePoint - _interactionConfig.DoorTransform.position, handAngle - closeAngle, radius);

            Handles.color = Color.blue;

            Handles.DrawLine(doorPosition, startPoint);
            Handles.DrawLine(doorPosition, openPoint);
            Handles.DrawLine(doorPosition, handPoint);

            Handles.color = Color.green;

            Handles.DrawLine(doorPosition, closePoint);

            // Sphere caps are drawn only for repaint events, so they act as markers and cannot be
            // dragged.
            Handles.SphereHandleCap(0, closePoint, Quaternion.identity, 0.1f, EventType.Repaint);

            Handles.Label(closePoint, "Close\nState", handLabel);

            Handles.color = Color.blue;

            Handles.DrawWireArc(doorPosition, _interactionConfig.DoorTransform.up, startPoint - _interactionConfig.DoorTransform.position, angle, radius);

            Handles.SphereHandleCap(0, handPoint, Quaternion.identity, 0.1f, EventType.Repaint);

            Handles.Label(handPoint, "User\nHand", handLabel);

            // Turns the real door so its forward axis points from the hand point toward the pivot,
            // then rotates it DoorOffset degrees about its up axis. Moving the Visualise slider
            // therefore swings the door in the scene.
            _interactionConfig.DoorTransform.rotation = Quaternion.LookRotation((doorPosition - handPoint), _interactionConfig.DoorTransform.up) * Quaternion.Euler(Vector3.up * _interactionConfig.DoorOffset);
        }

        /// <summary>
        /// Maps degrees to a unit vector in the XZ plane, measured from +Z toward +X: 0 gives
        /// (0,0,1) and 90 gives (1,0,0).
        /// </summary>
        private Vector3 GetPointByAngle(float angle)
        {
            return new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), 0, Mathf.Cos(angle * Mathf.Deg2Rad));
        }
        #endregion
    }
}
