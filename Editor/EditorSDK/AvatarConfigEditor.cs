/*
 * Custom Unity inspector for AvatarConfig assets. When it is enabled it sets the bundle type to
 * Avatar and makes sure a lip-sync config exists. On each draw pass it records an undo step, then
 * draws camera position, bundle type, gender and lip-sync type. It then shows only the lip-sync
 * inputs for the chosen type, and finally marks the asset dirty so the edits are saved with it.
 */
using RaldaVio.SDK.BundleObject;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK
{
    [CustomEditor(typeof(AvatarConfig))]
    public class AvatarConfigEditor : Editor
    {
        /// <summary>
        /// Set once in OnEnable; OnInspectorGUI dereferences it with no null check, so it relies on
        /// the inspected object being an AvatarConfig.
        /// </summary>
        private AvatarConfig _target;
        
        private void OnEnable()
        {
            _target = target as AvatarConfig;
            // Runs every time the inspector opens. The popup below can change the type while the
            // inspector is open, but opening the inspector again resets it to Avatar.
            _target.BundleType = BundleObjectType.Avatar;
            // Created here so the draw code can read _target.LipSync.Type and its other members
            // without null checks.
            if(_target.LipSync == null) _target.LipSync = new LipSyncConfig();
        }
        
        public override void OnInspectorGUI()
        {
            // Recorded before any field is assigned, so one undo step reverts everything changed
            // in this draw pass.
            Undo.RecordObject(_target, "EditrAvatarConfig"); 
            EditorGUILayout.LabelField("Asset Bundle Type", _target.BundleType.ToString());
            
            
            _target.CameraViewPosition = EditorGUILayout.Vector3Field("Camera View Position", _target.CameraViewPosition);
            GUILayout.Space(10f);
            _target.BundleType = (BundleObjectType)EditorGUILayout.EnumPopup("Asset Bundle Type", _target.BundleType);
            _target.Gender = (GenderType) EditorGUILayout.EnumPopup("Gender Type", _target.Gender);
            _target.LipSync.Type = (LipSyncType) EditorGUILayout.EnumPopup("LipSync Type", _target.LipSync.Type);
            GUILayout.Space(10f);
            
            // Only the inputs for the selected mode are drawn. Values stored for other modes stay
            // in LipSync untouched and are not cleared when the mode changes.
            switch (_target.LipSync.Type)
            {
                case LipSyncType.None:
                    break;
                case LipSyncType.MorphSingle:
                    EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
                    EditorGUILayout.LabelField("Lip Sync Object:");
                    _target.LipSync.MorphMesh = (SkinnedMeshRenderer) EditorGUILayout.ObjectField("Morph Mesh",
                            _target.LipSync.MorphMesh, typeof(SkinnedMeshRenderer), true);
                    var blendShapeNames = _target.LipSync.GetBlendShapeNames();
                    // An empty result has two causes, and the branch below tells them apart by
                    // checking whether a mesh is assigned.
                    if (blendShapeNames == null || blendShapeNames.Length == 0)
                    {
                        if(_target.LipSync.MorphMesh == null)
                            EditorGUILayout.LabelField("Please select Lip Sync Object!!!");
                        else
                            EditorGUILayout.LabelField("This Skinned Mesh Renderer does`t have Blend Shapes!!!!");
                    }
                    else
                    {
                        // Stores the popup index, not the name, so the saved value is a position
                        // in the array GetBlendShapeNames returns.
                        _target.LipSync.BlendShapesIdForMorph =  EditorGUILayout.Popup("Blend Shape Name",
                            _target.LipSync.BlendShapesIdForMorph, blendShapeNames);
                    }
                    EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
                    break;
                case LipSyncType.BonesRotate:
                    EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
                    EditorGUILayout.LabelField("Lip Sync Object:"); 
                    _target.LipSync.JawBone = (GameObject)EditorGUILayout.ObjectField("Jaw Bone", _target.LipSync.JawBone, 
                        typeof(GameObject), true);
                    EditorGUILayout.LabelField("", GUI.skin.horizontalSlider);
                    break;
            }
            GUILayout.Space(10f);
            
            _target.CustomAnimator = (Animator) EditorGUILayout.ObjectField("Custom Animator Ref", _target.CustomAnimator, 
                typeof(Animator), true);
            // Called on every draw pass, even when no field changed.
            EditorUtility.SetDirty(_target); 
        }
    }
}
