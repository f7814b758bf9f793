/*
 * Inspector for AvatarConfig, built on the generic bundle editor. OnEnable fills in missing
 * sub-configs and defaults, derives a camera offset from the humanoid head bone, loads the icons
 * and computes the attribute flags. DrawGUI lays out the general, lip tracking, custom animation
 * and attribute sections in that order. When anything changes, it recomputes the attributes and
 * drops lip-tracking references that are not inside the avatar's hierarchy. The attribute flags
 * come from scanning the avatar's components, bones, materials and lights.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.CustomElement;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject;
using RaldaVio.SDK.EditorSDK.Helpers;

using System;

using UnityEditor;
using UnityEngine;

using Object = UnityEngine.Object;

namespace RaldaVio.SDK.EditorSDK.AssetBundleConfig
{
    [CustomEditor(typeof(AvatarConfig))]
    public class AvatarConfigEditor : AssetBundleConfigEditorBase<AvatarConfig>
    {
        #region Private Fields

        /// <summary>
        /// The toggle icons, lock icons and colored textures are loaded in OnEnable and used by the
        /// attribute rows and the camera offset edit button.
        /// </summary>
        private Texture2D _toggleTrueIcon;
        private Texture2D _toggleFalseIcon;

        private Texture2D _toggleTrueColor;
        private Texture2D _toggleFalseColor;

        private Texture _lockIcon;
        private Texture _unlockIcon;

        /// <summary>
        /// Each slider gets its own CustomSliderField instance: one for the visualised lip sync
        /// weight, one for the jaw angle.
        /// </summary>
        private CustomSliderField _lipTrackingVisualiseValue;
        private CustomSliderField _lipTrackingAngleValue;

        /// <summary>
        /// Editor-only flag, not stored on the target. It switches the camera offset between a
        /// read-only label and an editable Vector3 field.
        /// </summary>
        private bool _isEditCameraViewOffset;

        #endregion
        #region MonoBehaviour Functions

        public override void OnEnable()
        {
            base.OnEnable();

            _lipTrackingVisualiseValue = new CustomSliderField();
            _lipTrackingAngleValue = new CustomSliderField();

            // The bundle type is forced to AVATAR every time the inspector opens, whatever was
            // stored.
            _target.BundleType = BundleObjectType.AVATAR;

            // A Gender of 0 is treated as unset and replaced with OTHER.
            if (_target.Gender == 0) _target.Gender = AvatarGenderType.OTHER;

            // The current stereo rendering path is copied from the player settings on every
            // enable, so it follows the project setting rather than the user.
            _target.RenderingPath = (int)PlayerSettings.stereoRenderingPath;

            // Missing sub-configs are created here so the drawing code can dereference LipSync,
            // CustomAnimation and Attributes without null checks.
            if (_target.LipSync == null) _target.LipSync = new LipTrackingConfig();
            if (_target.EyeTracking == null) _target.EyeTracking = new EyeTrackingConfig();
            if (_target.CustomAnimation == null) _target.CustomAnimation = new AnimationConfig();

            if (_target.Attributes == null) _target.Attributes = new AttributesContainer();
            if (_target.GeneralInfo == null) _target.GeneralInfo = new ModelGeneralInfo();

            // A zero offset counts as unset. The offset becomes the head bone's world position
            // minus the avatar root's, rounded to 3 decimals; for example, a head at (0, 1.62347,
            // 0.0512) over a root at the origin gives (0, 1.623, 0.051). Without an Animator or
            // head bone it stays zero and is recomputed on the next enable.
            if (_target.CameraViewOffset == Vector3.zero)
            {
                Transform head = GetBoneByType(HumanBodyBones.Head);
                Vector3 headPosWithOffset = Vector3.zero;
                if (head != null) headPosWithOffset = head.position - _target.transform.position;
                _target.CameraViewOffset = new Vector3((float)Math.Round(headPosWithOffset.x, 3), (float)Math.Round(headPosWithOffset.y, 3), (float)Math.Round(headPosWithOffset.z, 3));
            }

            _toggleTrueIcon = (Texture2D)EditorGUIUtility.Load("ToggleTrueIcon.png");
            _toggleFalseIcon = (Texture2D)EditorGUIUtility.Load("ToggleFalseIcon.png");

            _unlockIcon = (Texture)EditorGUIUtility.Load("Edit_icon.png");
            _lockIcon = (Texture)EditorGUIUtility.Load("No_edit_icon.png");

            _toggleTrueColor = GUIHelper.GetTextureWithColor(new Color32(51, 204, 102, 255));
            _toggleFalseColor = GUIHelper.GetTextureWithColor(new Color32(255, 0, 0, 255));

            // The attribute flags and model info are refreshed each time the inspector opens, not
            // only after edits.
            DetectAttributes();
            _target.DetectModelGeneralInfo();
            _target.CheckImportSettings();
        }

        public override void OnDisable()
        {
            // Guards against a destroyed target or missing LipSync before resetting the lip sync
            // preview when the inspector closes.
            if (_target == null) return;
            if (_target.LipSync == null) return;
            _target.LipSync.ResetLipSyncProcess();
        }

        #endregion
        #region Editor GUI Functions

        /// <summary>
        /// GUI.changed is checked after all sections are drawn, so any edit in this pass triggers
        /// one full recheck of the avatar.
        /// </summary>
        public override void DrawGUI()
        {
            DrawGeneral();

            GUILayout.Space(10);
            EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
            GUILayout.Space(10);

            DrawLipTracking();

            GUILayout.Space(10);
            EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
            GUILayout.Space(10);

            DrawCustomAnimator();

            GUILayout.Space(10);
            EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
            GUILayout.Space(10);

            DrawAvatarAttributes();

            if (GUI.changed)
            {
                CheckAvatar();
            }
        }

        /// <summary>
        /// Recomputes the attributes first so their flags reflect the just-edited lip sync and
        /// animation settings, then clears lip-tracking references that fall outside the avatar.
        /// </summary>
        private void CheckAvatar()
        {
            DetectAttributes();
            _target.DetectModelGeneralInfo();
            CheckLipTrackingObjParent();
        }

        private void DrawGeneral()
        {
            _target.Gender = (AvatarGenderType)EditorGUILayout.EnumPopup("Gender", _target.Gender);
            GUILayout.Space(10);

            EditorGUILayout.BeginHorizontal();
            // The button below toggles this mode; while it is off the offset can only be read.
            if (_isEditCameraViewOffset)
            {
                _target.CameraViewOffset = EditorGUILayout.Vector3Field("Camera View Position", _target.CameraViewOffset);
            }
            else
            {
                EditorGUILayout.LabelField("Camera View Position", "[X : " + _target.CameraViewOffset.x + ";  Y : " + _target.CameraViewOffset.y + ";  Z : " + _target.CameraViewOffset.z + "]");
            }

            EditorGUILayout.BeginVertical(GUILayout.Height(24), GUILayout.Width(24));
            GUILayout.Space(-0.5f);
            // The lock icon is shown while editing, with the "End Edit" tooltip, and the edit icon
            // is shown otherwise.
            if (GUILayout.Button(_isEditCameraViewOffset ? new GUIContent(_lockIcon, "Press to End Edit") : new GUIContent(_unlockIcon, "Press to Start Edit"), GUILayout.Height(22), GUILayout.Width(22)))
            {
                _isEditCameraViewOffset = !_isEditCameraViewOffset;
                // Clearing keyboard focus stops the Vector3 field from keeping an active text edit
                // after the mode switches.
                GUI.FocusControl("");
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();
        }

        private void DrawLipTracking()
        {
            EditorGUILayout.BeginVertical("Box");
            // IsOpen is passed by ref so the helper can change the stored flag directly.
            GUIHelper.DrawOpenButton("Lip Tracking:", ref _target.LipSync.IsOpen, EditorStyles.boldLabel);
            if (_target.LipSync.IsOpen)
            {
                GUILayout.Space(10);
                LipTrackingType type = _target.LipSync.Type;
                type = (LipTrackingType)EditorGUILayout.EnumPopup("Lip Tracking Type", type);
                // Each lip sync setting follows the same pattern: draw the current value, reset
                // the running lip sync when the drawn value differs, then store it. The reset runs
                // before the new value is assigned.
                if (type != _target.LipSync.Type) _target.LipSync.ResetLipSyncProcess();
                _target.LipSync.Type = type;

                GUILayout.Space(5);
                switch (_target.LipSync.Type)
                {
                    case LipTrackingType.MORPH:
                        SkinnedMeshRenderer mesh = _target.LipSync.MorphMesh;
                        mesh = (SkinnedMeshRenderer)EditorGUILayout.ObjectField("Morph Mesh", mesh, typeof(SkinnedMeshRenderer), true);
                        if (mesh != _target.LipSync.MorphMesh) _target.LipSync.ResetLipSyncProcess();
                        _target.LipSync.MorphMesh = mesh;

                        string[] blendNames = _target.LipSync.GetBlendShapeNames();
                        // An empty name list has two messages: one when no mesh is set and one
                        // when the mesh has no blend shapes.
                        if (blendNames == null || blendNames.Length == 0)
                        {
                            if (_target.LipSync.MorphMesh == null) EditorGUILayout.LabelField("Please, select Skinned Mesh Renderer with Blend Shapes!!!");
                            else if (!_target.LipSync.IsHaveBlendShapes) EditorGUILayout.LabelField("This Skinned Mesh Renderer doesn't have Blend Shapes!!!!");
                        }
                        else
                        {
                            int blendShapeId = _target.LipSync.BlendShapeIdForMorph;
                            // The stored id is used as an index into blendNames for the popup.
                            blendShapeId = EditorGUILayout.Popup("Blend Shape Name", blendShapeId, blendNames);
                            if (blendShapeId != _target.LipSync.BlendShapeIdForMorph) _target.LipSync.ResetLipSyncProcess();
                            _target.LipSync.BlendShapeIdForMorph = blendShapeId;

                            GUILayout.Space(5);
                            EditorGUILayout.BeginVertical("Box");
                            GUIHelper.DrawOpenButton("Visualise:", ref _target.LipSync.IsVisualise, EditorStyles.miniBoldLabel);
                            if (_target.LipSync.IsVisualise)
                                _lipTrackingVisualiseValue.DrawSliderField(ref _target.LipSync.LipSyncValue, "Visualise Lip Sync Weigh", 0.0f, 100.0f);
                            EditorGUILayout.EndVertical();
                        }
                        break;
                    case LipTrackingType.JAW_BONE:
                        EditorGUILayout.BeginHorizontal();
                        Transform bone = (Transform)EditorGUILayout.ObjectField("Jaw Bone", _target.LipSync.JawBone, typeof(Transform), true);
                        Transform jaw = GetBoneByType(HumanBodyBones.Jaw);
                        // The Autodetect button appears only while no jaw is assigned and the
                        // Animator maps a humanoid jaw bone; pressing it feeds that bone into the
                        // change check below.
                        if (jaw != null && _target.LipSync.JawBone == null && jaw != _target.LipSync.JawBone)
                        {
                            if (GUILayout.Button("Autodetect", GUILayout.Width(80)))
                            {
                                bone = jaw;
                            }
                        }
                        if (bone != _target.LipSync.JawBone)
                        {
                            _target.LipSync.ResetLipSyncProcess();
                            // The new bone's local rotation is captured as StartRotation so it can
                            // be restored later, for example when the rotation axis changes.
                            if (bone != null) _target.LipSync.StartRotation = bone.localRotation.eulerAngles;
                        }
                        _target.LipSync.JawBone = bone;
                        EditorGUILayout.EndHorizontal();
                        if (!_target.LipSync.JawBone) EditorGUILayout.LabelField("Please, select Transform Jaw bone!!!");
                        else
                        {
                            GUILayout.Space(5);
                            AxisType axis = (AxisType)EditorGUILayout.EnumPopup("Rotate Jaw bone Axis", _target.LipSync.RotateAxisJaw);
                            // When the axis changes, the jaw is first returned to StartRotation so
                            // a rotation applied on the old axis does not remain.
                            if (axis != _target.LipSync.RotateAxisJaw) _target.LipSync.JawBone.localRotation = Quaternion.Euler(_target.LipSync.StartRotation);
                            _target.LipSync.RotateAxisJaw = axis;
                            // The jaw angle is limited to 0 to 180.
                            _lipTrackingAngleValue.DrawSliderField(ref _target.LipSync.Angle, "Jaw bone Angle", 0.0f, 180.0f);
                            _target.LipSync.IsInverseWeigh = EditorGUILayout.Toggle("Is Inverse Weigh", _target.LipSync.IsInverseWeigh);

                            GUILayout.Space(5);
                            EditorGUILayout.BeginVertical("Box");
                            GUIHelper.DrawOpenButton("Visualise:", ref _target.LipSync.IsVisualise, EditorStyles.miniBoldLabel);
                            if (_target.LipSync.IsVisualise)
                            {
                                _lipTrackingVisualiseValue.DrawSliderField(ref _target.LipSync.LipSyncValue, "Visualise Lip Sync Weigh", 0.0f, 100.0f);
                                EditorGUILayout.HelpBox("0 - mouth is closed, 100 - mouth is opened", MessageType.Info);
                            }
                            EditorGUILayout.EndVertical();
                        }
                        break;
                }
            }
            // The preview runs only while the section is open and Visualise is on; in every other
            // pass the lip sync process is reset instead.
            if (_target.LipSync.IsVisualise && _target.LipSync.IsOpen) _target?.LipSync?.UpdateLipTrackingValue(_target.LipSync.LipSyncValue);
            else _target.LipSync.ResetLipSyncProcess();

            EditorGUILayout.EndVertical();
        }
        /// <summary>
        /// Only the reference used by the current Type is checked, and an unset reference is left
        /// alone.
        /// </summary>
        private void CheckLipTrackingObjParent()
        {
            if (_target.LipSync == null) return;
            switch (_target.LipSync.Type)
            {
                case LipTrackingType.JAW_BONE:
                    if (_target.LipSync.JawBone == null) return;
                    UpdateParent(ref _target.LipSync.JawBone);
                    break;
                case LipTrackingType.MORPH:
                    if (_target.LipSync.MorphMesh == null) return;
                    UpdateParent(ref _target.LipSync.MorphMesh);
                    break;
            }
        }
        /// <summary>
        /// The field is passed by ref, so clearing it here clears the target's own MorphMesh, not a
        /// copy.
        /// </summary>
        private void UpdateParent(ref SkinnedMeshRenderer mesh)
        {
            if (!CheckParent(mesh.transform, _target.transform))
            {
                if (mesh != null) Debug.Log("The transform [" + mesh.name + "] is not the child of this avatar!");
                mesh = null;
            }
        }
        /// <summary>
        /// Same as the mesh overload, but for the JawBone reference.
        /// </summary>
        private void UpdateParent(ref Transform t)
        {
            if (!CheckParent(t, _target.transform))
            {
                if (t != null) Debug.Log("The transform [" + t.name + "] is not the child of this avatar!");
                t = null;
            }
        }
        /// <summary>
        /// Walks up from obj's parent to the root and returns true once an ancestor is
        /// checkedParent. Example: Avatar/Armature/Jaw checked against Avatar finds it at the
        /// second step. A transform under another root ends at null and returns false. The obj ==
        /// checkedParent test only runs when obj has a parent.
        /// </summary>
        private bool CheckParent(Transform obj, Transform checkedParent)
        {
            if (obj == null) return false;

            for (Transform parent = obj.parent; parent != null; parent = parent.parent)
            {
                if (parent == checkedParent || obj == checkedParent)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Shows one of two messages: one when no controller is assigned and one when the assigned
        /// controller has no clips.
        /// </summary>
        private void DrawCustomAnimator()
        {
            EditorGUILayout.BeginVertical("Box");
            GUIHelper.DrawOpenButton("Custom Animation:", ref _target.CustomAnimation.IsOpen, EditorStyles.boldLabel);
            if (_target.CustomAnimation.IsOpen)
            {
                GUILayout.Space(10);
                _target.CustomAnimation.AnimatorRef = (RuntimeAnimatorController)EditorGUILayout.ObjectField("Custom Animator Controller Ref", _target.CustomAnimation.AnimatorRef, typeof(RuntimeAnimatorController), true);
                if (!_target.CustomAnimation.IsHaveAnimator)
                {
                    EditorGUILayout.LabelField("Please, select Runtime Animator Controller from Project!!!");
                }
                else if (!_target.CustomAnimation.IsHaveAnimationClips)
                {
                    EditorGUILayout.LabelField("This Runtime Animator Controller doesn`t have animation clips!!!");
                }
            }
            EditorGUILayout.EndVertical();
        }
        private void DrawAvatarAttributes()
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.LabelField("Avatar Attributes", EditorStyles.boldLabel, GUILayout.Width(120));
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            GUILayout.Space(5);
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.BeginVertical();
            for (var i = 0; i < _target.Attributes.Container.Count; i++)
            {
                AttributeDTO attribute = _target.Attributes.Container[i];
                // Each row's container uses boxStyle with the dark background that is restored at
                // the end of the previous iteration.
                EditorGUILayout.BeginHorizontal(boxStyle, GUILayout.Height(50));

                EditorGUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                EditorGUILayout.LabelField(attribute.Trait_type, EditorStyles.boldLabel);
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndVertical();

                // The shared style's background is swapped to green or red for the value cell
                // only.
                boxStyle.normal.background = attribute.GetValue() ? _toggleTrueColor : _toggleFalseColor;
                EditorGUILayout.BeginVertical(boxStyle);
                GUILayout.Label(attribute.GetValue() ? _toggleTrueIcon : _toggleFalseIcon, GUILayout.Width(35), GUILayout.Height(35));
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();

                // Restores the dark background so the next row, and any later use of boxStyle, is
                // not drawn in the toggle color.
                boxStyle.normal.background = _attributeColor;
            }
            EditorGUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// Returns null when there is no target or no Animator on the target itself; children are
        /// not searched for an Animator.
        /// </summary>
        private Transform GetBoneByType(HumanBodyBones boneType)
        {
            if (!_target) return null;
            Animator animator = _target.GetComponent<Animator>();
            if (!animator) return null;
            return animator.GetBoneTransform(boneType);
        }

        private void DetectAttributes()
        {
            if (_target.Attributes == null) _target.Attributes = new AttributesContainer();
            // The list is rebuilt whenever it does not hold exactly six entries, and rebuilding
            // discards the stored values. The loop below then refreshes every value anyway.
            if (_target.Attributes.Container == null || _target.Attributes.Container.Count <= 0 || _target.Attributes.Container.Count != 6)
            {
                _target.Attributes.Container = new System.Collections.Generic.List<AttributeDTO>();
                // The loop starts at enum value 1 and stops before MAX, so value 0 never gets an
                // entry.
                for (int i = 1; i < (int)AvatarAttributeType.MAX; i++) _target.Attributes.Container.Add(new AttributeDTO("", AvatarAttributeHelper.ConvertToString((AvatarAttributeType)i)));
            }

            // Enum value i maps to list index i - 1; for example, value 1 updates index 0.
            for (int i = 1; i < (int)AvatarAttributeType.MAX; i++) _target.Attributes.SetAttributeValueById(i - 1, GetAttributeValueByType((AvatarAttributeType)i));
        }
        /// <summary>
        /// Any attribute type without a case here reports false.
        /// </summary>
        private bool GetAttributeValueByType(AvatarAttributeType attributeType)
        {
            switch (attributeType)
            {
                case AvatarAttributeType.CUSTOM_ANIMATION:
                    return _target.CustomAnimation.IsHaveAnimationClips;
                case AvatarAttributeType.DYNAMIC_BONES:
                    return IsHaveDynamicBonesComponents();
                case AvatarAttributeType.LIP_TRACKING:
                    return _target.LipSync.IsEnable;
                case AvatarAttributeType.FINGER_TRACKING:
                    return IsHaveFingerBones();
                case AvatarAttributeType.CUSTOM_SHADERS:
                    return IsHaveCustomShaders();
                case AvatarAttributeType.LIGHT_SOURCE:
                    return IsHaveLightSource();
            }
            return false;
        }
        public bool IsHaveDynamicBonesComponents()
        {
            try
            {
                // The types are resolved by name at runtime, so this code needs no compile-time
                // reference to them. The four types are tried in order, inactive children
                // included, and the first match ends the search. Any exception during the lookup
                // makes the method return false.
                Component db = _target.GetComponentInChildren(Type.GetType("DynamicBone, Assembly-CSharp"), true);
                if (db == null) db = _target.GetComponentInChildren(Type.GetType("DynamicBoneCollider, Assembly-CSharp"), true);
                if (db == null) db = _target.GetComponentInChildren(Type.GetType("DynamicBoneColliderBase, Assembly-CSharp"), true);
                if (db == null) db = _target.GetComponentInChildren(Type.GetType("DynamicBonePlaneCollider, Assembly-CSharp"), true);
                // The Component converts to bool through Unity's object test, so a null or
                // destroyed component gives false.
                return db;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true when any non-null material on any renderer, inactive ones included, uses a
        /// shader whose name is not "Standard". An exception during the scan is swallowed, and the
        /// method returns false.
        /// </summary>
        private bool IsHaveCustomShaders()
        {
            Renderer[] components = _target.GetComponentsInChildren<Renderer>(true);
            try
            {
                foreach (Renderer r in components)
                {
                    foreach (Material m in r.sharedMaterials)
                    {
                        if (m != null && m.shader.name != "Standard")
                            return true;
                    }
                }
            }
            catch (Exception e) { }
            return false;
        }
        /// <summary>
        /// Finger bones are read in proximal, intermediate, distal groups. Only the proximal and
        /// intermediate bones are checked; the third step of each group resets the counters and is
        /// skipped. A finger counts when both checked bones exist. The result is true when either
        /// hand has at least two such fingers; for example, a left hand with only thumb and index
        /// complete passes. The method returns false at once when neither hand bone is mapped.
        /// </summary>
        private bool IsHaveFingerBones()
        {
            Transform lHand = GetBoneByType(HumanBodyBones.LeftHand);
            Transform rHand = GetBoneByType(HumanBodyBones.RightHand);
            if (!lHand && !rHand) return false;

            int fingerBoneCount = 0;
            int fingerIncr = 0;
            int leftFingersCount = 0, rightFingersCount = 0;
            for (int i = (int)HumanBodyBones.LeftThumbProximal; i < (int)HumanBodyBones.RightLittleDistal; i++)
            {
                fingerIncr++;
                if (fingerIncr > 2)
                {
                    fingerIncr = 0;
                    fingerBoneCount = 0;
                    continue;
                }

                if (i >= (int)HumanBodyBones.LeftThumbProximal && i <= (int)HumanBodyBones.LeftLittleDistal)
                {
                    if (GetBoneByType((HumanBodyBones)i)) fingerBoneCount++;
                    if (fingerBoneCount == 2) leftFingersCount++;
                }
                else
                {
                    if (GetBoneByType((HumanBodyBones)i)) fingerBoneCount++;
                    if (fingerBoneCount == 2) rightFingersCount++;
                }
            }

            if (leftFingersCount < 2 && rightFingersCount < 2) return false;
            else return true;
        }

        /// <summary>
        /// Counts Light components through the target's GetCountComponent and reports true when the
        /// count is above zero.
        /// </summary>
        private bool IsHaveLightSource()
        {
            if (_target == null) return false;
            else
            {
                return _target.GetCountComponent<Light>(true) > 0;
            }
        }
        #endregion
    }
}
