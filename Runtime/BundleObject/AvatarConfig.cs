/*
 * Measures an avatar's hierarchy in the editor and turns the results into validation messages.
 * GenerateModelInfo runs one measurement per avatar rule type and stores each result as a string
 * in GeneralInfo. GetValidationResult later reads that string back and compares it with thresholds
 * from the rules, so it must run after GenerateModelInfo. DetectModelGeneralInfo ends by calling
 * GenerateModelInfo. Validate, CheckImportSettings and PrepareComponentsForBuild check where the
 * avatar sits in the scene, fix model import settings, and switch off eye-tracking sample scripts.
 * BoneOffset draws a camera-frustum gizmo at an offset from a bone.
 */
using Newtonsoft.Json;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject;
using RaldaVio.SDK.DTO.Validation;
using RaldaVio.SDK.Validation.Message;
using RaldaVio.SDK.Validation.Rules;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using AnimationConfig = RaldaVio.SDK.DTO.BundleObject.AnimationConfig;

namespace RaldaVio.SDK.BundleObject
{
    public class AvatarConfig : BundleObjectConfig
    {
        /// <summary>
        /// These fields are public and kept out of the default inspector, so they are edited
        /// elsewhere but still stored with the component.
        /// </summary>
        [HideInInspector] public LipTrackingConfig LipSync;
        [HideInInspector] public EyeTrackingConfig EyeTracking;
        /// <summary>
        /// Offset from this object's pivot along its own axes; OnDrawGizmosSelected draws the view
        /// frustum there.
        /// </summary>
        [HideInInspector] public Vector3 CameraViewOffset;
        [HideInInspector] public AnimationConfig CustomAnimation;

        /// <summary>
        /// Copied into the uploaded bundle DTO by GetAssetBundleDTO.
        /// </summary>
        [HideInInspector] public AvatarGenderType Gender;
        [HideInInspector] public int RenderingPath;

        /// <summary>
        /// Only looks for an Animator on this GameObject, not on its children, and returns null
        /// when there is none.
        /// </summary>
        public Transform GetBoneFromAnimator(HumanBodyBones boneType)
        {
            Animator anim = GetComponent<Animator>();
            if (anim != null) return anim.GetBoneTransform(boneType);
            return null;
        }

        /// <summary>
        /// Takes the DTO built by the base class and adds the avatar's gender to it.
        /// </summary>
        public override UploadedAssetBundleDTO GetAssetBundleDTO()
        {
            UploadedAssetBundleDTO dto = base.GetAssetBundleDTO();
            dto.Gender = Gender;

            return dto;
        }

        /// <summary>
        /// Only runs for the two VIVE SRanipal tracking types; any other tracking type, or a null
        /// EyeTracking, leaves all components as they are.
        /// </summary>
        public override void PrepareComponentsForBuild()
        {
            if (EyeTracking != null)
            {
                if (EyeTracking.TrackingType == EyeTrackingType.VIVE_SRANIPAL ||
                    EyeTracking.TrackingType == EyeTrackingType.VIVE_SRANIPAL_V2)
                {
                    // The sample script type is found by its assembly-qualified name at run time,
                    // so this file does not need that SDK to compile. The true argument makes
                    // inactive children count too.
                    Component[] componentsInChildren =
                        GetComponentsInChildren(
                            Type.GetType("ViveSR.anipal.Eye.SRanipal_AvatarEyeSample, Assembly-CSharp"), true);

                    foreach (Component monoBehaviour in componentsInChildren)
                        (monoBehaviour as MonoBehaviour).enabled = false;

                    // The v2 sample is looked up and disabled the same way, so both versions are
                    // off whichever one the avatar uses.
                    Component[] componentsInChildren_v2 =
                        GetComponentsInChildren(
                            Type.GetType("ViveSR.anipal.Eye.SRanipal_AvatarEyeSample_v2, Assembly-CSharp"), true);

                    foreach (Component monoBehaviour in componentsInChildren_v2)
                        (monoBehaviour as MonoBehaviour).enabled = false;
                }
            }
        }

        /// <summary>
        /// When no mesh is found the error is only logged. Size, triangle and vertex counts are
        /// skipped, but mesh count, particle simulation and rule info still run.
        /// </summary>
        public override void DetectModelGeneralInfo()
        {
            if (IsHaveMeshOnBundle() == false)
                Debug.LogError("Avatar does`t have meshes");

            else
            {
                GeneralInfo.ModelSizeValue = GetModelSize();
                GeneralInfo.TrisCount = GetTrisCount();
                GeneralInfo.VerticesCount = GetVerticesCount();
            }

            GeneralInfo.MeshCount = GetMeshCount();

            // Particles are simulated before GenerateModelInfo, which then reads the particle
            // renderers' bounds.
            SimulateParticles();
            GenerateModelInfo();
        }

        /// <summary>
        /// Sets any model whose rig is neither Generic nor Human to a readable, animated Human rig.
        /// Models already Generic or Human are left untouched.
        /// </summary>
        public override void CheckImportSettings()
        {
            List<FileInfo> modelFiles = GetModelFiles();

            if (modelFiles == null || modelFiles.Count <= 0) return;

            foreach (FileInfo modelFile in modelFiles)
            {
                // Turns an absolute path into a project path for AssetImporter. For example,
                // "C:\Proj\Assets\M\a.fbx" with dataPath "C:/Proj/Assets" becomes
                // "C:/Proj/Assets/M/a.fbx" and then "Assets/M/a.fbx".
                string path = modelFile.FullName.Replace("\\", "/").Replace(Application.dataPath, "Assets");

                ModelImporter modelImport = (ModelImporter) AssetImporter.GetAtPath(path);

                if (modelImport == null) continue;

                if (modelImport.animationType != ModelImporterAnimationType.Generic &&
                    modelImport.animationType != ModelImporterAnimationType.Human)
                {
                    modelImport.importAnimation = true;
                    modelImport.animationType = ModelImporterAnimationType.Human;
                    modelImport.isReadable = true;
                    // Writes the changed settings and reimports the model at once, so later
                    // measurements see the new rig.
                    modelImport.SaveAndReimport();
                }
            }
        }

        /// <summary>
        /// Loops over every rule index from 1 up to and including MAX. Each index gets exactly one
        /// stored value, and any index without a matching case keeps the initial 0.
        /// </summary>
        public override void GenerateModelInfo()
        {
            // Collected once before the loop, inactive objects included, and reused by the
            // particle-bounds and trail cases.
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>(true);
            TrailRenderer[] trailRenderers = GetComponentsInChildren<TrailRenderer>(true);

            for (int ruleTypeIndex = 1; ruleTypeIndex <= (int) AvatarValidationRulesType.MAX; ruleTypeIndex++)
            {
                // Boxed as object because cases produce ints, floats or "True"/"False" strings;
                // all of them go through ToString at the end.
                object value = 0;

                switch (ruleTypeIndex)
                {
                    case (int) AvatarValidationRulesType.POLYGONS:
                        value = GetTrisCount();
                        break;
                    case (int) AvatarValidationRulesType.SKINNED_MESHES:
                        value = GetCountComponent<SkinnedMeshRenderer>(true);
                        break;
                    case (int) AvatarValidationRulesType.MESHES:
                        value = GetMeshCount();
                        break;
                    // Counts distinct materials across all renderers, so a material shared by
                    // three renderers adds one, not three.
                    case (int) AvatarValidationRulesType.MATERIAL_SLOTS:
                        List<Material> materials = new List<Material>();
                        foreach (Renderer renderer in GetAllRenderers())
                        {
                            foreach (Material material in renderer.sharedMaterials)
                            {
                                if (materials.Contains(material))
                                {
                                    continue;
                                }

                                materials.Add(material);
                            }
                        }

                        value = materials.Count;
                        break;
                    case (int) AvatarValidationRulesType.DYNAMIC_BONE_COMPONENTS:
                        // If the type lookup or the count throws, the error is swallowed and the
                        // stored value stays 0.
                        try
                        {
                            value = GetComponentsInChildren(Type.GetType("DynamicBone, Assembly-CSharp"), true).Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case (int) AvatarValidationRulesType.DYNAMIC_BONE_TRANSFORMS:
                        try
                        {
                            // Counts components whose type is resolved from the name
                            // "DynamicBoneColliderBase"; it fails the same way as the case above.
                            value = GetComponentsInChildren(Type.GetType("DynamicBoneColliderBase, Assembly-CSharp"),
                                true).Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case (int) AvatarValidationRulesType.DYNAMIC_BONE_COLLIDERS:
                        try
                        {
                            value = GetComponentsInChildren(Type.GetType("DynamicBoneCollider, Assembly-CSharp"), true)
                                .Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case (int) AvatarValidationRulesType.DYNAMIC_BONE_COLLISION_CHECK_COUNT:
                        try
                        {
                            value = GetComponentsInChildren(Type.GetType("DynamicBonePlaneCollider, Assembly-CSharp"),
                                true).Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case (int) AvatarValidationRulesType.ANIMATORS:
                        value = GetCountComponent<Animator>(true);
                        break;
                    // Counts how many humanoid bones the Animator on this object has mapped to a
                    // transform.
                    case (int) AvatarValidationRulesType.BONES:
                        int count = 0;
                        Animator anim = GetComponent<Animator>();
                        if (anim == null)
                        {
                            Debug.LogError("Please check your animator's settings");
                            value = 0;
                        }
                        else
                        {
                            string[] names = Enum.GetNames(typeof(HumanBodyBones));

                            // Stops one short of the enum's name count, so the final
                            // HumanBodyBones member is never queried. The cast relies on the enum
                            // values running from 0 upward.
                            for (int i = 0; i < names.Length - 1; i++)
                            {
                                HumanBodyBones bone = (HumanBodyBones) i;

                                if (anim.GetBoneTransform(bone) != null)
                                {
                                    count++;
                                }
                            }

                            value = count;
                        }

                        break;
                    case (int) AvatarValidationRulesType.LIGHTS:
                        value = GetCountComponent<Light>(true);
                        break;
                    case (int) AvatarValidationRulesType.PARTICLE_SYSTEMS:
                        value = GetCountComponent<ParticleSystem>(true);
                        break;
                    // Adds up each system's maxParticles setting, which is a capacity rather than
                    // a live count. For example, systems set to 1000 and 500 store 1500.
                    case (int) AvatarValidationRulesType.TOTAL_PARTICLE_ACTIVE:
                        int maxParticlesCount = 0;
                        foreach (ParticleSystem ps in particleSystems)
                            maxParticlesCount += ps.main.maxParticles;

                        value = maxParticlesCount;
                        break;
                    case (int) AvatarValidationRulesType.MESH_PARTICLE_ACTIVE_POLYS:
                        value = 0;
                        break;
                    case (int) AvatarValidationRulesType.TRAIL_RENDERERS:
                        value = GetCountComponent<TrailRenderer>(true);
                        break;
                    case (int) AvatarValidationRulesType.LINE_RENDERERS:
                        value = GetCountComponent<LineRenderer>(true);
                        break;
                    case (int) AvatarValidationRulesType.CLOTHS:
                        value = GetCountComponent<Cloth>(true);
                        break;
                    // Adds up the vertex arrays of all Cloth components, inactive ones included.
                    case (int) AvatarValidationRulesType.TOTAL_CLOTH_VERTICLES:
                        value = GetComponentsInChildren<Cloth>(true)
                            .Sum(cloth => cloth.vertices.Length);
                        break;
                    case (int) AvatarValidationRulesType.PHYSICS_COLLIDERS:
                        value = GetCountComponent<Collider>(true);
                        break;
                    case (int) AvatarValidationRulesType.PHYSICS_RIGIDBODIES:
                        value = GetCountComponent<Rigidbody>(true);
                        break;
                    case (int) AvatarValidationRulesType.AUDIO_SOURCES:
                        value = GetCountComponent<AudioSource>(true);
                        break;
                    // Stores "True" or "False". This is the string form that Boolean.Parse reads
                    // back in GetValidationResult's bool branch.
                    case (int) AvatarValidationRulesType.PARTICLE_TRAILS_ENABLED:
                        value = GetComponentsInChildren<ParticleSystem>(true).Any(particleSystem =>
                            particleSystem.trails.enabled == true).ToString();
                        break;
                    case (int) AvatarValidationRulesType.PARTICLE_COLLISION_ENABLED:
                        value = GetComponentsInChildren<ParticleSystem>(true).Any(particleSystem =>
                            particleSystem.collision.enabled == true).ToString();
                        break;
                    case (int) AvatarValidationRulesType.SPRING_JOINT:
                        value = GetCountComponent<SpringJoint>(true);
                        break;
                    // Takes the largest single axis of any particle renderer's bounds extents and
                    // rounds it up. For example, extents (0.4, 2.3, 1.1) give 2.3, which is stored
                    // as 3.
                    case (int) AvatarValidationRulesType.PARTICLE_BOUNDS:
                        float maxExtent = 0;
                        foreach (ParticleSystem particleSystem in particleSystems)
                        {
                            Vector3 extents = particleSystem.GetComponent<Renderer>().bounds.extents;
                            if (extents.x > maxExtent) maxExtent = extents.x;
                            if (extents.y > maxExtent) maxExtent = extents.y;
                            if (extents.z > maxExtent) maxExtent = extents.z;
                        }

                        value = Mathf.Ceil(maxExtent);
                        break;
                    // Stores the widest trail start width, rounded up. For example, widths 0.3 and
                    // 1.2 store 2.
                    case (int) AvatarValidationRulesType.TRAIL_RENDERERS_WIDTH:
                        float maxWidth = 0;
                        foreach (TrailRenderer trailRenderer in trailRenderers)
                        {
                            if (trailRenderer.startWidth > maxWidth) maxWidth = trailRenderer.startWidth;
                        }

                        value = Mathf.Ceil(maxWidth);
                        break;
                    // Stores the longest trail time, rounded up to a whole number.
                    case (int) AvatarValidationRulesType.TRAIL_RENDERERS_TIME:
                        float maxTime = 0;
                        foreach (TrailRenderer trailRenderer in trailRenderers)
                        {
                            if (trailRenderer.time > maxTime) maxTime = trailRenderer.time;
                        }

                        value = Mathf.Ceil(maxTime);
                        break;

                    // Height is the distance from the head bone to the midpoint between the feet.
                    // For example, head (0,1.6,0) and feet (±0.1,0,0) give midpoint (0,0,0) and a
                    // height of 1.6. A missing Animator or bone throws, which is caught and
                    // logged, and 0 is stored.
                    case (int) AvatarValidationRulesType.AVATAR_HEIGHT:
                        Animator animator = GetComponent<Animator>();
                        float dist = 0;
                        try
                        {
                            dist = Vector3.Distance(animator.GetBoneTransform(HumanBodyBones.Head).position,
                                (animator.GetBoneTransform(HumanBodyBones.LeftFoot).position +
                                 animator.GetBoneTransform(HumanBodyBones.RightFoot).position) / 2);
                        }
                        catch (Exception)
                        {
                            Debug.LogError("Please check your animator's settings");
                        }

                        value = dist;
                        break;
                }

                // Every measurement is stored as a string keyed by rule index; GetValidationResult
                // parses it back into the type the rules expect.
                GeneralInfo.SetInfoByRuleType(ruleTypeIndex, value.ToString());
            }
        }

        /// <summary>
        /// Checks are made in order, and the first failure logs an error and returns false. The
        /// avatar must sit directly under a root object with this exact name on the Ignore Raycast
        /// layer, and must have a renderer with a mesh.
        /// </summary>
        public override bool Validate(RulesObject data = null)
        {
            if (transform.parent == null)
            {
                Debug.LogError(
                    "Please put gameobject with [AvatarConfig] script under \"ModelPivot [DROP YOUR MODEL HERE]\" gameobject! Now it doesn't have any parent gameobject!");
                return false;
            }

            if (transform.parent.name != "ModelPivot [DROP YOUR MODEL HERE]")
            {
                Debug.LogError(
                    "Please put gameobject with [AvatarConfig] script under \"ModelPivot [DROP YOUR MODEL HERE]\" gameobject! Now it has parent with " +
                    transform.parent.name);
                return false;
            }

            if (transform.parent.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
            {
                Debug.LogError("Please change layer of \"ModelPivot [DROP YOUR MODEL HERE]\" gameobject to Ignore Raycast");
                return false;
            }

            if (transform.parent.parent != null)
            {
                Debug.LogError("ModelPivot gameobject shouldn't have any parent! Now it has parent with " +
                               transform.parent.parent.name);
                return false;
            }

            // Called without includeInactive, so renderers on inactive objects do not satisfy this
            // check.
            if (GetComponentsInChildren<Renderer>().Length == 0)
            {
                Debug.LogError("Your Avatar is needed to have at least one renderer! Now it counts " +
                               GetComponentsInChildren<Renderer>().Length);
                return false;
            }

            // Passes if any renderer has a MeshFilter with a mesh, or is a SkinnedMeshRenderer
            // with a shared mesh. A renderer with neither does not count.
            bool hasMeshOrSkinnedMesh = false;
            foreach (Renderer renderer in GetAllRenderers())
            {
                MeshFilter mf = renderer.GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null)
                    hasMeshOrSkinnedMesh = true;

                SkinnedMeshRenderer smr = renderer.GetComponent<SkinnedMeshRenderer>();
                if (smr != null && smr.sharedMesh != null)
                    hasMeshOrSkinnedMesh = true;
            }

            if (hasMeshOrSkinnedMesh == false)
            {
                Debug.LogError("Your Avatar is needed to have at least one mesh! Now it counts 0");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the stored measurement for the rule and grades it against the ERROR, EXCEPTION and
        /// INFO threshold values. The branch taken depends on the value type the rules declare for
        /// this bundle type. When none of the branches apply, the message keeps its default fields.
        /// </summary>
        public override ValidationMessage GetValidationResult(RulesItemByRuleType rules)
        {
            ValidationMessage messageData = new ValidationMessage();

            AvatarValidationRulesType type = rules.GetRulesType<AvatarValidationRulesType>();
            string rulesName = Helpers.ValidationRulesTypeHelper.ToAlias(type);

            // The rules decide whether the stored string is parsed as int, float or bool, so the
            // rule types and the values GenerateModelInfo stores must agree.
            Type typeOfValue = rules.GetValueType(BundleType);
            string value = GeneralInfo.GetInfoByRuleType(rules.Type, BundleType);
            RulesValueByMessageType errorValue =
                rules.GetValueByType(ValidationMessageType.ERROR);
            RulesValueByMessageType warningValue =
                rules.GetValueByType(ValidationMessageType.EXCEPTION);
            RulesValueByMessageType goodValue = rules.GetValueByType(ValidationMessageType.INFO);

            if (typeOfValue == typeof(int))
            {
                // An empty stored value is treated as 0, so a measurement that was never generated
                // grades as the lowest count.
                if (String.IsNullOrEmpty(value))
                    value = "0";

                int intValue = Int32.Parse(value);

                switch (type)
                {
                    // For these maximum limits only the INFO value is used, as an upper bound. For
                    // example, with INFO 5 a value of 6 is an error and 5 passes.
                    case AvatarValidationRulesType.PARTICLE_BOUNDS:
                    case AvatarValidationRulesType.TRAIL_RENDERERS_WIDTH:
                    case AvatarValidationRulesType.TRAIL_RENDERERS_TIME:
                        if (intValue > (int) goodValue)
                        {
                            messageData.MsgType = ValidationMessageType.ERROR;
                            messageData.Title = rulesName + " limitations error";
                            messageData.Message = "Some of yours " + rulesName + " out of limits with " +
                                                  value + ". Max allowe value - " + goodValue;
                        }
                        else
                        {
                            messageData.MsgType = ValidationMessageType.INFO;
                            messageData.Title = rulesName + " limitations info";
                            messageData.Message = rulesName + " limitations are not exceeded";
                        }

                        break;
                    // Counts are graded in bands. For example, with EXCEPTION 10 and ERROR 20, a
                    // value of 5 is INFO, 15 is EXCEPTION and 25 is ERROR.
                    default:
                        if (intValue < (int) warningValue)
                        {
                            messageData.MsgType = ValidationMessageType.INFO;
                            messageData.Title = rulesName + " count info";
                            messageData.Message = rulesName + " count are OK";
                        }
                        else if (intValue >= (int) warningValue && intValue < (int) errorValue)
                        {
                            messageData.MsgType = ValidationMessageType.EXCEPTION;
                            messageData.Title = rulesName + " count exception";
                            messageData.Message = rulesName + " count are good. Your model use " + value + " " +
                                                  rulesName + ". Excellent value - " + goodValue;
                        }
                        else if (intValue >= (int) errorValue)
                        {
                            messageData.MsgType = ValidationMessageType.ERROR;
                            messageData.Title = rulesName + " count error";
                            messageData.Message = rulesName + " count are medium. Your model use " + value + " " +
                                                  rulesName + ". Excellent value - " + goodValue;
                        }

                        break;
                }
            }

            // Only AVATAR_HEIGHT is handled here; other float rules leave the message at its
            // defaults.
            if (typeOfValue == typeof(float))
            {
                if (String.IsNullOrEmpty(value))
                    value = "0";

                float floatValue = float.Parse(value);
                // Thresholds are parsed with the invariant culture, while the stored measurement
                // is parsed with the current culture.
                float goodFloatValue = float.Parse(goodValue, CultureInfo.InvariantCulture.NumberFormat);
                float exceptionFloatValue = float.Parse(warningValue, CultureInfo.InvariantCulture.NumberFormat);

                switch (type)
                {
                    case AvatarValidationRulesType.AVATAR_HEIGHT:
                        // The INFO and EXCEPTION values form an inclusive allowed range. For
                        // example, with 1.0 and 2.5 a height of 1.6 passes and 2.7 is an error.
                        if (floatValue >= goodFloatValue && floatValue <= exceptionFloatValue)
                        {
                            messageData.MsgType = ValidationMessageType.INFO;
                            messageData.Title = rulesName + " info";
                            messageData.Message = rulesName + " are OK";
                        }
                        else
                        {
                            messageData.MsgType = ValidationMessageType.ERROR;
                            messageData.Title = rulesName + " error";
                            messageData.Message = rulesName + " is " +
                                                  Math.Round(floatValue, 2).ToString() +
                                                  ". Excellent value between " + goodFloatValue.ToString() + " and " +
                                                  exceptionFloatValue.ToString();
                        }

                        break;
                }
            }

            // Starts as INFO, so a false value always passes. A true value takes the first
            // threshold flagged true, checked in the order INFO, EXCEPTION, ERROR.
            if (typeOfValue == typeof(bool))
            {
                if (String.IsNullOrEmpty(value))
                    value = "False";

                bool boolVal = Boolean.Parse(value);

                messageData.MsgType = ValidationMessageType.INFO;
                messageData.Title = rulesName + " info";
                messageData.Message = rulesName + " are OK";

                if (boolVal == true && (bool) goodValue == true)
                {
                    messageData.MsgType = ValidationMessageType.INFO;
                    messageData.Title = rulesName + " info";
                    messageData.Message = rulesName + " are OK";
                }
                else if (boolVal == true && (bool) warningValue == true)
                {
                    messageData.MsgType = ValidationMessageType.EXCEPTION;
                    messageData.Title = rulesName + " exception";
                    messageData.Message = rulesName + " are good. Your model's " + rulesName + " is " + value +
                                          ". Excellent value - " + goodValue;
                }
                else if (boolVal == true && (bool) errorValue == true)
                {
                    messageData.MsgType = ValidationMessageType.ERROR;
                    messageData.Title = rulesName + " error";
                    messageData.Message = rulesName + " are medium. Your model's " + rulesName + " is " + value +
                                          ". Excellent value - " + goodValue;
                }
            }

            return messageData;
        }

        /// <summary>
        /// Draws a 60-degree frustum at the camera view point when the object is selected. The
        /// offset is rotated into the object's orientation, and the gizmo matrix places the
        /// frustum's origin there.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.matrix = Matrix4x4.TRS(transform.TransformDirection(CameraViewOffset) + transform.position,
                transform.rotation, Vector3.one);
            Gizmos.DrawFrustum(Vector3.zero, 60f, 0.1f, 2f, 1.778f);

            Gizmos.DrawIcon(transform.TransformDirection(CameraViewOffset) + transform.position,
                "VR_Headset_Icon.png");
        }
    }

    /// <summary>
    /// Serializable so it can be stored as a field in other components and shown in the inspector.
    /// </summary>
    [Serializable]
    public class BoneOffset
    {
        public Vector3 PositionOffset;
        public Vector3 RotationOffset;

        /// <summary>
        /// The frustum vector packs field of view, near plane, far plane and aspect into x, y, z
        /// and w. A missing or destroyed bone draws nothing.
        /// </summary>
        public void DrawGizmos(Transform bone, Vector4 frustum)
        {
            if (!bone) return;

            // PositionOffset is added in world space, so it does not turn with the bone.
            Vector3 position = bone.position + PositionOffset;
            // Euler angles are added component by component rather than combining rotations. For
            // example, a bone at (0,90,0) with offset (10,0,0) gives (10,90,0).
            Quaternion rotation = Quaternion.Euler(bone.rotation.eulerAngles + RotationOffset);

            Gizmos.color = Color.blue;
            Gizmos.matrix = Matrix4x4.TRS(position, rotation, Vector3.one);
            Gizmos.DrawFrustum(Vector3.zero, frustum.x, frustum.y, frustum.z, frustum.w);
        }
    }
}
