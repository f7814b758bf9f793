/*
 * Replaces the default inspector of a door interaction config with a single centred Edit button,
 * which opens the building interaction window and hands this config to it.
 */
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;
using UnityEditor.Build;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RaldaVio.SDK.EditorSDK.BuildingInteraction
{
    [CustomEditor(typeof(DoorInteractionConfig))]
    public class DoorInteractionConfigInspectorEditor : Editor
    {
        private DoorInteractionConfig _target;

        private void OnEnable()
        {
            // Caches the inspected object as a door config for the button handler.
            _target = target as DoorInteractionConfig;
        }

        public override void OnInspectorGUI()
        {
            EditorGUILayout.BeginHorizontal();
            // The flexible spaces on both sides centre the button horizontally.
            GUILayout.FlexibleSpace();

            if (GUILayout.Button("Edit"))
            {
                BuildingInteractionWindow buildingInteractionWindow = WindowGenerator.GenerateWindow(WindowType.BUILDING_INTERACTION) as BuildingInteractionWindow;

                buildingInteractionWindow.Setup(_target);
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }
    }
}
