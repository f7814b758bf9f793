/*
 * Gives the sitting config an inspector with one Edit button that opens the building interaction
 * window for it. When the config component itself is destroyed, it also deletes the seat child
 * object.
 */
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.BuildingInteraction
{
    [CustomEditor(typeof(SittingInteractionConfig))]
    public class SittingInteractionConfigInspectorEditor : Editor
    {
        private SittingInteractionConfig _target;

        /// <summary>
        /// Exposes the cached inspected config for reading or replacing.
        /// </summary>
        public SittingInteractionConfig Target { get => _target; set => _target = value; }

        private void OnEnable()
        {
            _target = target as SittingInteractionConfig;
        }

        public override void OnInspectorGUI()
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            if (GUILayout.Button("Edit"))
            {
                BuildingInteractionWindow buildingInteractionWindow = WindowGenerator.GenerateWindow(WindowType.BUILDING_INTERACTION) as BuildingInteractionWindow;

                buildingInteractionWindow.Setup(_target);
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        private void OnDestroy()
        {
            // Unity's overloaded equality reports a destroyed object as null while the C#
            // reference stays set, so this passes only after the component has been destroyed. It
            // then deletes that component's sitting-position object.
            if (_target == null && !ReferenceEquals(_target, null) && _target.SittingTransform != null)
            {
                DestroyImmediate(_target.SittingTransform.gameObject);
            }
        }
    }
}
