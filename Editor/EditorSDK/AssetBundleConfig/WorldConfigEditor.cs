/*
 * Custom inspector and scene-view tools for a WorldConfig. The inspector shows the player spawn
 * position and direction and the 360 preview camera position either as rounded read-only labels or
 * as editable fields. Lock and unlock buttons switch between the two. The edit flags live on the
 * target through two wrapper properties. OnSceneGUI draws move and rotate handles for whichever
 * point is in edit mode and writes positions straight into the target's fields by ref.
 * CheckBundlesLimit overrides the upload count check and starts the upload only when the count is
 * below the limit, or equal to it after confirmation.
 */
using System;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Data;
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.AssetBundleConfig
{
    /// <summary>
    /// Class in charge of editor inspector for world.
    /// </summary>
    [CustomEditor(typeof(WorldConfig))]
    public class WorldConfigEditor : AssetBundleConfigEditorBase<WorldConfig>
    {
        #region Properties

        /// <summary>
        /// Spawn point rotation in world.
        /// </summary>
        private Quaternion _spawnPointRotation;

        /// <summary>
        /// Rotation of 360 preview camera point in the world.
        /// </summary>
        private Quaternion _cameraPointRotation;

        /// <summary>
        /// Label style for scene gui.
        /// </summary>
        private GUIStyle _sceneLabel;

        /// <summary>
        /// Lock icon texture.
        /// </summary>
        private Texture _lockIcon;

        /// <summary>
        /// Unlock icon texture.
        /// </summary>
        private Texture _unlockIcon;

        /// <summary>
        /// Allow to edit spawn point in editor scene.
        /// </summary>
        private bool _editSpawnPoint
        {
            // Reads false when there is no target, so the scene handles and editable fields stay
            // off instead of failing.
            get
            {
                if (_target == null)
                {
                    return false;
                }

                return _target.IsEditSpawnPos;
            }

            set
            {
                if (_target != null)
                    _target.IsEditSpawnPos = value;
            }
        }

        /// <summary>
        /// Allow to edit 360 preview point in editor scene.
        /// </summary>
        private bool _edit360PreviewPoint
        {
            get
            {
                if (_target == null)
                {
                    return false;
                }

                return _target.IsEdit360PreviewPos;
            }

            set
            {
                if (_target != null)
                    _target.IsEdit360PreviewPos = value;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when the object becomes enabled and active.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            _target.BundleType = BundleObjectType.DORRANIX_WORLD;
            // Both edit modes are reset on enable, so handles never show when the object is
            // reselected until a lock button is pressed again.
            _editSpawnPoint = false;
            _edit360PreviewPoint = false;
            // Both rotations start as identity. The spawn rotation is rebuilt from the stored
            // direction on each scene draw.
            _spawnPointRotation = Quaternion.identity;
            _cameraPointRotation = Quaternion.identity;
            _unlockIcon = EditorGUIUtility.Load("Edit_icon.png") as Texture2D;
            _lockIcon = EditorGUIUtility.Load("No_edit_icon.png") as Texture2D;
        }

        /// <summary>
        /// Drow world inspector gui.
        /// </summary>
        public override void DrawGUI()
        {
            DrawGeneral();
            GUILayout.Space(10f);
            EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
            GUILayout.Space(10f);
            Draw360Preview();
        }
        /// <summary>
        /// Method call for draw general info.
        /// </summary>
        private void DrawGeneral()
        {
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical();
            if (_editSpawnPoint)
            {
                _target.SpawnPointPos = EditorGUILayout.Vector3Field("Player Spawn Position", _target.SpawnPointPos);
                _target.SpawnPointDirection = EditorGUILayout.FloatField("Player Spawn Direction", _target.SpawnPointDirection);
            }
            else
            {
                // Values are rounded to two decimals for display only, so 1.23456 shows as 1.23
                // while the stored value is unchanged.
                EditorGUILayout.LabelField("Player Spawn Position", "[X : " + Math.Round(_target.SpawnPointPos.x, 2) + ";  Y : " + Math.Round(_target.SpawnPointPos.y, 2) + ";  Z : " + Math.Round(_target.SpawnPointPos.z, 2) + "]");
                EditorGUILayout.LabelField("Player Spawn Direction", "[" + Math.Round(_target.SpawnPointDirection, 2) + "]");
            }

            EditorGUILayout.EndVertical();
            EditorGUILayout.BeginVertical(GUILayout.Height(24), GUILayout.Width(24));
            GUILayout.FlexibleSpace();
            GUILayout.Space(2f);
            if (GUILayout.Button(_editSpawnPoint ? new GUIContent(_lockIcon, "Press to End Edit") : new GUIContent(_unlockIcon, "Press to Start Edit"), GUILayout.Height(22), GUILayout.Width(22)))
            {
                _editSpawnPoint = !_editSpawnPoint;
                // Clears keyboard focus so a field being typed into does not keep stale text when
                // it switches between label and editable form.
                GUI.FocusControl("");
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();
        }
        /// <summary>
        /// Draw 360 preview setting.
        /// </summary>
        private void Draw360Preview()
        {
            EditorGUILayout.BeginVertical("Box");

            GUIHelper.DrawOpenButton("360 Preview:", ref _target.IsOpen360Preview, EditorStyles.boldLabel);
            if (_target.IsOpen360Preview)
            {
                EditorGUILayout.BeginHorizontal();

                EditorGUILayout.BeginVertical();
                if (_edit360PreviewPoint)
                {
                    _target.World360PreviewPos = EditorGUILayout.Vector3Field("Camera Position", _target.World360PreviewPos);
                }
                else
                {
                    EditorGUILayout.LabelField("Camera Position", "[X : " + Math.Round(_target.World360PreviewPos.x, 2) + ";  Y : " + Math.Round(_target.World360PreviewPos.y, 2) + ";  Z : " + Math.Round(_target.World360PreviewPos.z, 2) + "]");
                }

                EditorGUILayout.EndVertical();
                EditorGUILayout.BeginVertical(GUILayout.Height(22), GUILayout.Width(22));
                // Negative space nudges the smaller 20-pixel button up to line up with the single
                // position row.
                GUILayout.Space(-1f);
                if (GUILayout.Button(
                    _edit360PreviewPoint ? new GUIContent(_lockIcon, "Press to End Edit") : new GUIContent(_unlockIcon, "Press to Start Edit"),
                    GUILayout.Height(20), GUILayout.Width(20)))
                {
                    _edit360PreviewPoint = !_edit360PreviewPoint;
                    GUI.FocusControl("");
                }

                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();

            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Implementation of OnSceneGUI() function for world config editor.
        /// </summary>
        private void OnSceneGUI()
        {
            // The label style is rebuilt on every scene GUI call and shifted left so the text sits
            // beside the spawn arrow.
            _sceneLabel = new GUIStyle("Label");
            _sceneLabel.alignment = TextAnchor.MiddleCenter;
            _sceneLabel.contentOffset = new Vector2(-23f, 0f);
            if (_editSpawnPoint)
            {
                // The direction is a yaw angle in degrees around Y, so 90 turns the arrow to face
                // +X.
                _spawnPointRotation = Quaternion.Euler(0f, _target.SpawnPointDirection, 0f);
                Handles.TransformHandle(ref _target.SpawnPointPos, ref _spawnPointRotation);
                Handles.ArrowHandleCap(0, _target.SpawnPointPos, _spawnPointRotation, HandleUtility.GetHandleSize(_target.SpawnPointPos) * 0.7f, EventType.Repaint);
                Handles.Label(_target.SpawnPointPos, "Forward Direction", _sceneLabel);
                // Only the Y euler angle is read back, so tilts made with the handle are dropped.
                // The value comes back in 0 to 360, so a yaw of -90 is stored as 270.
                _target.SpawnPointDirection = _spawnPointRotation.eulerAngles.y;
            }
            if (_edit360PreviewPoint)
            {
                // Only the camera position is saved on the target. The rotation from this handle
                // stays in the editor field and is not stored.
                Handles.TransformHandle(ref _target.World360PreviewPos, ref _cameraPointRotation);
            }
        }

        /// <summary>
        /// Decides from the server's count check whether to upload. For example, 3 of 5 uploads
        /// straight away, 5 of 5 asks for confirmation, 6 of 5 is blocked, and a limit of 0 is
        /// blocked.
        /// </summary>
        protected override void CheckBundlesLimit(BundleCountValidationDTO countValidation)
        {
            // A limit of zero means no tokens for this bundle type. The dialog only informs, and
            // no upload follows.
            if (countValidation.MaxCount.Equals(0))
            {
                EditorUtility.DisplayDialog("Warning",
                    $"You don't have available tokens with \"{_target.BundleType.ToString().Replace("_", " ")}\" type.",
                    "Ok");
            }
            else if (countValidation.Count > countValidation.MaxCount)
            {
                // Over the limit, uploading is blocked until bundles are removed. The type name
                // shows with underscores replaced by spaces.
                EditorUtility.DisplayDialog("Warning",
                    $"You have {countValidation.Count} uploaded bundles with \"{_target.BundleType.ToString().Replace("_", " ")}\" type, when limit is {countValidation.MaxCount}. You need to remove some items before uploading new.",
                    "Ok");
            }
            else
            {
                // Exactly at the limit, only replacing existing items is possible, so the user
                // must confirm before continuing.
                if(countValidation.Count == countValidation.MaxCount)
                { 
                    if (!EditorUtility.DisplayDialog("Warning",
                            $"You have {countValidation.Count} uploaded bundles with \"{_target.BundleType.ToString().Replace("_", " ")}\" type, when limit is {countValidation.MaxCount}. You need to remove some items before uploading new, you only can replace existing items.",
                            "Ok", "Cancel"))
                    {
                        return;
                    }
                }

                // Reached when the count is under the limit or at the limit after confirmation,
                // and it starts the build and upload flow.
                BuildAndUploadWindow();
            }
        }
        
        #endregion
    }
}
