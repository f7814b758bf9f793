/*
 * Provides the editor panel and scene handles for a sitting interaction, where a child transform
 * marks the seat pose and its forward axis gives the looking direction. OnInit makes sure that
 * child exists and copies its world pose into cached fields. The panel shows the child's local
 * pose and a setup toggle. While setup is open, the scene pass draws a looking line and a
 * transform handle, and the handle writes the cached pose back to the child on every pass.
 */
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.BuildingInteraction
{
    public class SittingInteractionConfigEditor : BuildingInteractionEditorBase
    {
        private SittingInteractionConfig _interactionConfig = null;

        private Quaternion _sittingRotation = Quaternion.identity;
        private Vector3 _sittingPos;

        public override void OnInit(BuildingInteractionConfigBase interactionConfig)
        {
            _interactionConfig = interactionConfig as SittingInteractionConfig;

            // The child is created only when missing, parented to the config at the config's exact
            // world pose, so its local position and rotation start at zero.
            if (_interactionConfig.SittingTransform == null)
            {
                GameObject sittingPositionObj = new GameObject("SittingPosition");

                _interactionConfig.SittingTransform = sittingPositionObj.transform;

                _interactionConfig.SittingTransform.SetParent(_interactionConfig.transform);

                _interactionConfig.SittingTransform.position = _interactionConfig.transform.position;

                _interactionConfig.SittingTransform.rotation = _interactionConfig.transform.rotation;
            }

            // Cached world pose that the scene handle edits. It is read from the child only here,
            // so the next scene pass overwrites moves made elsewhere while setup is open.
            _sittingPos = _interactionConfig.SittingTransform.position;
            _sittingRotation = _interactionConfig.SittingTransform.rotation;
        }

        public override void OnEditorGUI()
        {
            EditorGUILayout.BeginVertical("Box");

            GUILayout.Space(5);

            // These are local values, relative to the child's parent, which is the config object
            // when the child was created here.
            EditorGUILayout.LabelField("Position: ", _interactionConfig.SittingTransform.localPosition.ToString(), EditorStyles.boldLabel);

            GUILayout.Space(5);

            EditorGUILayout.LabelField("Rotation: ", _interactionConfig.SittingTransform.localRotation.eulerAngles.ToString(), EditorStyles.boldLabel);

            GUILayout.Space(5);

            GUIHelper.DrawOpenButton("Setup:", ref _interactionConfig.IsVisualise, EditorStyles.miniBoldLabel);

            if (_interactionConfig.IsVisualise)
            {
                EditorGUILayout.HelpBox("Change position and rotation object with sitting config for configure looking direction", MessageType.Info);
            }

            EditorGUILayout.EndVertical();
        }

        public override void OnSceneEditorGUI()
        {
            if (_interactionConfig.IsVisualise && _interactionConfig.SittingTransform != null)
            {
                DrawLookingDirection();

                Handles.TransformHandle(ref _sittingPos, ref _sittingRotation);

                _interactionConfig.SittingTransform.position = _sittingPos;

                _interactionConfig.SittingTransform.rotation = _sittingRotation;
            }
        }

        private GUIStyle handLabel;

        private void DrawLookingDirection()
        {
            handLabel = new GUIStyle("label")
            {
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleCenter,
                contentOffset = new Vector2(-10f, 0f),
            };

            handLabel.normal.textColor = Color.cyan;

            Vector3 firstPos = _interactionConfig.SittingTransform.position;

            // A line runs 1.3 units from the seat along its forward axis to mark where the sitter
            // looks.
            Vector3 secondPos = firstPos + _interactionConfig.SittingTransform.TransformDirection(Vector3.forward * 1.3f);

            Handles.DrawLine(firstPos, secondPos);

            Handles.Label(secondPos, "Looking\nPoint", handLabel);
        }
    }
}
