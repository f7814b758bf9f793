/*
 * Window that shows the SDK name and DataController's current version, centred vertically by
 * flexible space above and below the labels.
 */
using RaldaVio.SDK.EditorSDK.Controllers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class AboutSDKWindow : Window
    {
        public override void OnGUI()
        {
            EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            GUILayout.FlexibleSpace();
            GUILayout.Label("RaldaVio SDK", EditorStyles.boldLabel);
            GUILayout.Label($"Current version: {DataController.CURRENT_VERSION_SDK}");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
        }
    }
}
