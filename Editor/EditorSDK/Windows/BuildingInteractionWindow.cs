/*
 * Hosts the editor for one building-interaction config and shows it both in the window and in the
 * Scene view. Setup picks a concrete editor from the config's interaction type and initializes it
 * with the config. OnGUI draws that editor's inspector inside a scroll view, and SceneGUI forwards
 * Scene view drawing to the same editor. OnEnable and OnDisable add and remove the Scene view
 * hook, so it runs only while the window is enabled.
 */
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.EditorSDK.BuildingInteraction;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class BuildingInteractionWindow : Window
    {
        private BuildingInteractionEditorBase _interactionEditor = null;

        private Vector2 _scrollPos = Vector2.zero;

        #region Standart Methods

        public override void OnEnable()
        {
            SceneView.duringSceneGui += SceneGUI;
        }

        public override void OnDisable()
        {
            SceneView.duringSceneGui -= SceneGUI;
        }

        /// <summary>
        /// Call Setup before anything draws. Until then both GUI paths skip drawing because they
        /// use the null-conditional call.
        /// </summary>
        public void Setup(BuildingInteractionConfigBase interactionConfig)
        {
            switch (interactionConfig.GetInteractionType)
            {
                case BuildingInteractionType.DOOR:
                    _interactionEditor = new DoorInteractionConfigEditor();
                    break;
                case BuildingInteractionType.SITTING:
                    _interactionEditor = new SittingInteractionConfigEditor();
                    break;
                default:
                    break;
            }

            _interactionEditor.OnInit(interactionConfig);
        }

        public override void OnGUI()
        {
            DrawGUI();
        }

        #endregion

        #region Methods

        private void DrawGUI()
        {
            // The scroll position is kept in a field so it persists between OnGUI calls.
            _scrollPos = EditorGUILayout.BeginScrollView(_scrollPos, "Box", GUILayout.ExpandHeight(true));

            _interactionEditor?.OnEditorGUI();

            EditorGUILayout.EndScrollView();
        }

        private void SceneGUI(SceneView obj)
        {
            _interactionEditor?.OnSceneEditorGUI();
        }

        #endregion
    }
}
