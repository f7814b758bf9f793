/*
 * Custom inspector base for bundle config assets of type T. OnEnable caches the inspected object
 * as T and builds a background texture. OnInspectorGUI stops at a version message unless the
 * editor version matches; otherwise it draws the bundle type, records undo, lets the subclass draw
 * its fields through DrawGUI, and then shows a Build & Upload button. Pressing the button checks
 * login and asks the target for its bundle limits. A success response is parsed and checked
 * against the limit before BuildAndUploadWindow opens the build window.
 */
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Helpers;

using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.AssetBundleConfig
{
    /// <summary>
    /// T is constrained to BundleObjectConfig so the editor can read BundleType and call
    /// CheckBundlesLimit on the typed target.
    /// </summary>
    public class AssetBundleConfigEditorBase<T> : Editor where T : BundleObjectConfig
    {
        #region Variables
        public GUIStyle boxStyle = null;
        #endregion
        #region Private
        public T _target;
        public Texture2D _attributeColor;
        #endregion
        #region MonoBehaviour Functions
        public virtual void OnEnable()
        {
            // The `as` cast gives null if the inspected object is not a T, and OnInspectorGUI
            // dereferences _target without a check.
            _target = target as T;
            _attributeColor = GUIHelper.GetTextureWithColor(new Color32(18, 24, 31, 255));
        }
        public virtual void OnDisable()
        {

        }
        #endregion
        #region New Functions
        public virtual void DrawGUI()
        {
        }

        #endregion
        #region Editor GUI Functions

        public override void OnInspectorGUI()
        {
            // Returning here skips everything below, including the undo record, the subclass
            // fields and the Build & Upload button.
            if (!Application.unityVersion.Contains("2019.2."))
            {
                GUIHelper.CenterLabel("Your Unity version is wrong.\nPlease use <b>2019.2.*</b> (* - the patch version)");
                return;
            }

            // Setup the Style of Asset Block.
            boxStyle = new GUIStyle(GUI.skin.box);
            // The style is rebuilt on every GUI pass. Subclasses draw boxes with it and may swap
            // its background, so this resets it to the dark texture at the start of each pass.
            boxStyle.normal.background = _attributeColor;

            EditorGUILayout.LabelField("General:", EditorStyles.boldLabel);
            GUILayout.Space(10);

            EditorGUILayout.LabelField("Asset Bundle Type", _target.BundleType.ToString());
            GUILayout.Space(10);

            // Recording before DrawGUI lets the edits the subclass makes in this pass be undone as
            // one step.
            Undo.RecordObject(_target, "EditorAssetBundleConfig_" + _target.GetInstanceID());
            DrawGUI();
            GUILayout.Space(10);
            EditorGUILayout.LabelField("",GUI.skin.horizontalSlider);
            GUILayout.Space(10);
            Color c = GUI.backgroundColor;
            GUI.backgroundColor = Color.green;
            if (GUILayout.Button("Build & Upload",GUILayout.Height(30)))
            {
                CheckBundlesLimit();
            }
            GUI.backgroundColor = c;
            GUILayout.Space(10);
            if (GUI.changed)
            {
                // Marks the asset dirty so inspector edits are saved with it.
                EditorUtility.SetDirty(_target);
            }
        }
        private void CheckBundlesLimit()
        {
            if (!LoginController.IsLoggedIn)
            {
                UnityEngine.Debug.LogWarning("Please logged in!!!!!");
                return;
            }

            // Two callbacks are passed: the success callback receives the response string to
            // parse, and the error callback receives a message that is only logged.
            _target.CheckBundlesLimit(CheckBundlesLimitSuccess, CheckBundlesLimitError);
        }
        private void CheckBundlesLimitSuccess(string successResponse)
        {
            // A response that deserializes to null stops the flow with an error, and no dialog or
            // window opens.
            BundleCountValidationDTO countValidation = JsonConvert.DeserializeObject<BundleCountValidationDTO>(successResponse);
            if (countValidation == null)
            {
                UnityEngine.Debug.LogError("Can't deserialize bundles limit object");
                return;
            }

            CheckBundlesLimit(countValidation); 
        }
        protected virtual void CheckBundlesLimit(BundleCountValidationDTO countValidation)
        {
            // A MaxCount of 0 means no tokens for this type. Otherwise the upload is blocked when
            // Count is not below MaxCount. For example, Count 5 with MaxCount 5 shows the limit
            // dialog, while Count 4 opens the build window.
            if (countValidation.MaxCount.Equals(0))
            {
                // Underscores in the enum name become spaces for display.
                EditorUtility.DisplayDialog("Warning", "You don't have available tokens with \"" + _target.BundleType.ToString().Replace("_", " ") + "\" type.", "Ok");
                return;
            }
            else if (!(countValidation.Count < countValidation.MaxCount))
            {
                EditorUtility.DisplayDialog("Warning", "You have " + countValidation.Count + " uploaded bundles with \"" + _target.BundleType.ToString().Replace("_", " ") + "\" type, when limit is " + countValidation.MaxCount + ". You need to remove some items before uploading new.", "Ok");
                return;
            }

            BuildAndUploadWindow();
        }
        private void CheckBundlesLimitError(string errorResponse)
        {
            UnityEngine.Debug.LogError(errorResponse);
        }

        #endregion

        /// <summary>
        /// Virtual so subclasses can open a different window after the limit check passes.
        /// </summary>
        public virtual void BuildAndUploadWindow()
        {
            Menu.GetBuildWindow();
        }
    }
}
