/*
 * Empty virtual hooks for building interaction editors: OnInit takes the interaction config, and
 * OnEditorGUI and OnSceneEditorGUI are drawing hooks; none of them does anything here.
 */
using RaldaVio.SDK.BundleObject.BuildingInteraction;

namespace RaldaVio.SDK.EditorSDK.BuildingInteraction
{
    public class BuildingInteractionEditorBase
    {
        #region Virtual Methods

        public virtual void OnInit(BuildingInteractionConfigBase interactionConfig)
        {
        }

        public virtual void OnEditorGUI()
        {
        }

        public virtual void OnSceneEditorGUI()
        {
        }

        #endregion
    }
}
