/*
 * Measures a building model for asset-bundle upload in the Unity editor, checks how it sits in the
 * scene, prices it from JSON rules and can build a two-level LOD group for it.
 * DetectModelGeneralInfo and GenerateModelInfo write the measured values (triangles, meshes,
 * material slots, component counts, shader passes, texture size, render queue) into GeneralInfo as
 * strings. Validate first runs CountPrice, which reads those stored values back, so measuring must
 * come before validating for the prices to match the current model. GetValidationResult turns each
 * stored value into an INFO, EXCEPTION or ERROR message by comparing it with thresholds from the
 * rules. SetupLodObject checks the chosen low-detail object and prepares the LOD levels, and
 * PrepareComponentsForBuild then swaps any existing LODGroup for one built from those levels.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject.Additional;
using RaldaVio.SDK.DTO.Validation;
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation.Message;
using RaldaVio.SDK.Validation.Rules;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.BundleObject
{
    /// <summary>
    /// A Unity component that overrides the measuring, import, validation and build-preparation
    /// hooks of BundleObjectConfig, and works on the GameObject it sits on and that object's
    /// children.
    /// </summary>
    public class BuildingItemConfig : BundleObjectConfig
    {
        /// <summary>
        /// Rebuilt by every CountPrice run that finds price rules: PriceParameters gets a fresh
        /// list of per-rule charges and TotalPrice gets their sum, which GetAdditionalInfo then
        /// sends.
        /// </summary>
        public CalculatedPriceConfig CalculatedPriceConfig = new CalculatedPriceConfig();

        /// <summary>
        /// Shader property names that every material is expected to expose. While material slots
        /// are measured, a material is added to WarningPropertiesMaterialNames once for each name
        /// it lacks, so a material that lacks both appears twice.
        /// </summary>
        public readonly string[] SnippetProperties  = { "_MainTex", "_Color" };

        [HideInInspector] public int RenderingPath;
        /// <summary>
        /// Written into the upload JSON by its enum name through ToString.
        /// </summary>
        [HideInInspector] public SDKInventoryCategory InventoryCategory;
        [HideInInspector] public string AdditionalInfo;

        /// <summary>
        /// Holds the price rule set that CountPrice last read from JSON. It keeps its old value
        /// when no price rule is found.
        /// </summary>
        [HideInInspector] public ItemPriceConfig ItemPriceConfig;

        /// <summary>
        /// Used as an index into pipe-separated rule and price strings. For example, "5|7" gives 5
        /// for index 0 and 7 for index 1. It is also written into the upload JSON.
        /// </summary>
        public BuildingItemValidationMode ValidationMode;
        /// <summary>
        /// Each entry is matched to interaction components through its InteractionObj GameObject.
        /// </summary>
        public List<BuildingInteractionObject> InteractionsObj;
        /// <summary>
        /// Replaced with a new list each time the MATERIAL_SLOTS rule is measured, so it only lists
        /// materials from the latest measurement.
        /// </summary>
        public List<string> WarningPropertiesMaterialNames; 
        
        /// <summary>
        /// Optional low-detail object. When it is set, the POLYGONS, MESHES and MATERIAL_SLOTS
        /// prices are halved and a LOD group is built at build time. SetupLodObject clears it
        /// whenever the object fails a check.
        /// </summary>
        public Transform LODObject;

        private LODGroup _lodGroup;
        /// <summary>
        /// The two LOD levels prepared by SetupLodObject. While this is null, SetupLodGroup runs
        /// SetupLodObject again before it builds the group.
        /// </summary>
        private LOD[] _createdLods;

        /// <summary>
        /// Multiplies LOD-aware prices. For example, 12000 triangles at 0.002 cost 24 without a LOD
        /// object and 12 with one.
        /// </summary>
        private const float LOD_PRICE_MODIFIER = 0.5f;
        /// <summary>
        /// Upper limit on the LOD object's triangle count, counted as its index array length
        /// divided by three.
        /// </summary>
        private const int LOD_POLYGONS_LIMIT = 1000;
        /// <summary>
        /// Together with the multiplier below, sets the screen height at which the full model gives
        /// way to the LOD object: 0.4 + largestExtent × 0.05. An extent of 4 gives 0.6.
        /// </summary>
        private const float LOD_BOUNDS_BASE_VALUE = 0.4f;
        private const float LOD_BOUNDS_MULTIPLIER = 0.05f;
        /// <summary>
        /// Measured in seconds, the same unit as AnimationClip.length, and used as a threshold the
        /// longest clip must reach.
        /// </summary>
        private const float WARNING_ANIMATION_TIME = 20f;

        public bool IsOpenSimplifiedLOD;
        public bool IsOpenInteractions;

        /// <summary>
        /// A null list and an empty list both count as having no interactions.
        /// </summary>
        public bool IsEmptyInteractions()
        {
            return InteractionsObj == null || InteractionsObj.Count <= 0;
        }

        /// <summary>
        /// Packs the price from the last CountPrice run, the category name and the validation mode
        /// into a JSON string for the bundle DTO.
        /// </summary>
        public string GetAdditionalInfo()
        {
            BuildingItemAdditionalData additionalData = new BuildingItemAdditionalData
            {
                Price = CalculatedPriceConfig.TotalPrice,
                Category = InventoryCategory.ToString(),
                ValidationMode = ValidationMode
            };

            return JsonConvert.SerializeObject(additionalData);
        }

        /// <summary>
        /// The base class builds the DTO first. Only its Data field is then replaced with this
        /// item's JSON.
        /// </summary>
        public override UploadedAssetBundleDTO GetAssetBundleDTO()
        {
            var uploadedAssetBundleDTO = base.GetAssetBundleDTO();
            uploadedAssetBundleDTO.Data = GetAdditionalInfo();
            return uploadedAssetBundleDTO;
        }

        /// <summary>
        /// With no mesh, only an error is logged, and size, triangle and vertex values keep
        /// whatever they held before. The mesh count and the per-rule info are still refreshed.
        /// </summary>
        public override void DetectModelGeneralInfo()
        {
            if (IsHaveMeshOnBundle() == false)
                Debug.LogError("Building item does`t have meshes");
            else
            {
                GeneralInfo.ModelSizeValue       = GetModelSize();
                GeneralInfo.TrisCount            = GetTrisCount();
                GeneralInfo.VerticesCount        = GetVerticesCount();
            }
                
            GeneralInfo.MeshCount            = GetMeshCount();
            GenerateModelInfo();
        }

        /// <summary>
        /// Turns on Read/Write for each model file so that mesh data can be read from scripts
        /// during measuring. Assets that are already readable are skipped, which avoids a reimport.
        /// </summary>
        public override void CheckImportSettings()
        {
            List<FileInfo> modelFiles = GetModelFiles();
            if (modelFiles == null || modelFiles.Count <= 0) return;

            foreach (FileInfo file in modelFiles)
            {
                // AssetImporter.GetAtPath needs a project-relative path. Backslashes are
                // normalised first so the result can match Application.dataPath, which uses
                // forward slashes. For example, "C:\P\Assets\M\a.fbx" becomes "Assets/M/a.fbx".
                string path = file.FullName.Replace("\\", "/").Replace(Application.dataPath, "Assets");
                var modelImporter = (ModelImporter) AssetImporter.GetAtPath(path);
                if (modelImporter != null)
                {
                    if (modelImporter.isReadable == false)
                    {
                        modelImporter.isReadable = true;
                        modelImporter.SaveAndReimport();
                    }
                }
            }
        }

        public override void GenerateModelInfo()
        {
            // Walks rule numbers 1 through MAX inclusive and casts each one to the enum. Any
            // number without a case below keeps the boxed 0 and is stored as "0". Every value is
            // stored as a string through ToString.
            for (int ruleIndex = 1; ruleIndex <= (int) BuildingItemValidationRulesType.MAX; ruleIndex++)
            {
                var rule = (BuildingItemValidationRulesType) ruleIndex;
                object value = 0;

                switch (rule)
                {
                    case BuildingItemValidationRulesType.POLYGONS:
                        value = GetTrisCount();
                        break;
                    case BuildingItemValidationRulesType.MESHES:
                        value = GetMeshCount();
                        break;
                    case BuildingItemValidationRulesType.MATERIAL_SLOTS:
                        // Counts every non-null material entry on every renderer, with repeats.
                        // One material used by two renderers counts as 2 slots, and empty slots
                        // count as nothing.
                        List<Material> materialSlots = new List<Material>();
                        WarningPropertiesMaterialNames = new List<string>();
                        foreach (var renderer in GetAllRenderers())
                        {
                            foreach (var material in renderer.sharedMaterials)
                            {
                                if (material == null)
                                {
                                    continue;
                                }

                                foreach (var materialProperty in SnippetProperties)
                                {
                                    if (!material.HasProperty(materialProperty))
                                    {
                                        WarningPropertiesMaterialNames.Add(material.name);
                                    }
                                }
                                // The slot still counts even when a property warning was recorded
                                // for it.
                                materialSlots.Add(material);
                            }
                        }
                        value = materialSlots.Count;
                        break;
                    case BuildingItemValidationRulesType.ANIMATORS:
                        value = GetCountComponent<Animator>(true);
                        break;
                    case BuildingItemValidationRulesType.LIGHTS:
                        value = GetCountComponent<Light>(true);
                        break;
                    case BuildingItemValidationRulesType.BOX_COLLIDERS:
                        value = GetCountComponent<BoxCollider>(true);
                        break;
                    case BuildingItemValidationRulesType.MESH_COLLIDERS:
                        value = GetCountComponent<MeshCollider>(true);
                        break;
                    case BuildingItemValidationRulesType.NUMBER_OF_PASSES:
                        // Stores the highest pass count of any single material, not a sum. If
                        // there are no materials, the value stays 0.
                        int passCount = 0;
                        foreach (var renderer in GetAllRenderers())
                        {
                            foreach (var material in renderer.sharedMaterials)
                            {
                                if (material == null)
                                {
                                    continue;
                                }

                                if (passCount < material.passCount) passCount = material.passCount;
                            }
                        }

                        value = passCount;
                        break;
                    case BuildingItemValidationRulesType.TEXTURE_RESOLUTION:
                        // Keeps the largest single dimension of any texture on any material. For
                        // example, one 2048×512 texture gives 2048.
                        int resolution = 0;
                        foreach (var renderer in GetAllRenderers())
                        {
                            foreach (var material in renderer.sharedMaterials)
                            {
                                if (material == null)
                                {
                                    continue;
                                }

                                var texturePropertyNames = material.GetTexturePropertyNames();
                                foreach (var texturePropertyName in texturePropertyNames)
                                {
                                    Texture texture = material.GetTexture(texturePropertyName);
                                    if (texture != null)
                                    {
                                        if (resolution < texture.width) resolution = texture.width;
                                        if (resolution < texture.height) resolution = texture.height;
                                    }
                                }
                            }
                        }

                        value = resolution;
                        break;
                    case BuildingItemValidationRulesType.RENDER_QUEUE:
                        // Stores the highest render queue of any material. Starting at 0 means a
                        // model with no materials reports 0.
                        int renderQueue = 0;
                        foreach (var renderer in GetAllRenderers())
                        {
                            foreach (var material in renderer.sharedMaterials)
                            {
                                if (material == null)
                                {
                                    continue;
                                }

                                if (renderQueue < material.renderQueue) renderQueue = material.renderQueue;
                            }
                        }

                        value = renderQueue;
                        break;
                }

                GeneralInfo.SetInfoByRuleType(ruleIndex, value.ToString());
            }
        }

        /// <summary>
        /// Prices the item first, so the price is refreshed even when validation fails. The checks
        /// then run in a fixed order: parent named exactly as the pivot object, pivot on the Ignore
        /// Raycast layer, pivot at the scene root, then at least one renderer, collider and mesh,
        /// then mesh collider rules. The first failed check logs an error and returns false.
        /// </summary>
        public override bool Validate(RulesObject rulesObject = null)
        {
            CountPrice(rulesObject);

            if (transform.parent == null)
            {
                Debug.LogError("Please put gameobject with [BuildingItemConfig] script under \"ModelPivot [DROP YOUR MODEL HERE]\" gameobject! Now it doesn't have any parent gameobject!");
                return false;
            }

            if (transform.parent.name != "ModelPivot [DROP YOUR MODEL HERE]")
            {
                Debug.LogError($"Please put gameobject with [BuildingItemConfig] script under \"ModelPivot [DROP YOUR MODEL HERE]\" gameobject! Now it has parent with {transform.parent.name}");
                return false;
            }
            if (transform.parent.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
            {
                Debug.LogError($"Please change layer of \"ModelPivot [DROP YOUR MODEL HERE]\" gameobject to Ignore Raycast");
                return false;
            }

            if (transform.parent.parent != null)
            {
                Debug.LogError($"ModelPivot gameobject shouldn't have any parent! Now it has parent with {transform.parent.parent.name}");
                return false;
            }

            // These two lookups leave out inactive children, so a renderer or collider that exists
            // only on disabled objects does not count.
            if (GetComponentsInChildren<Renderer>().Length == 0)
            {
                Debug.LogError("Your Building item is needed to have at least one renderer! Now it counts 0");
                return false;
            }
            
            if (GetComponentsInChildren<Collider>().Length == 0)
            {
                Debug.LogError("Your Building item is needed to have at least one collider! Now it counts 0");
                return false;
            }

            if (IsHaveMeshOnBundle() == false)
            {
                Debug.LogError("Your Building item is needed to have at least one mesh! Now it counts 0");
                return false;
            }
            
            // Includes inactive children. Every MeshCollider must have a mesh, and no GameObject
            // may carry two of them.
            MeshCollider[] meshColliders = GetComponentsInChildren<MeshCollider>(true);
            List<GameObject> gameObjectWithComponents = new List<GameObject>();
            foreach (MeshCollider meshCollider in meshColliders)
            {
                if (meshCollider.sharedMesh == null)
                {
                    Debug.LogError($"GameObject with name: \"{meshCollider.name}\" has mesh collider without mesh reference, that is not allowed");
                    return false;
                }

                // Linear scan over the GameObjects already seen. A second MeshCollider on the same
                // GameObject ends validation.
                foreach (var checkedObject in gameObjectWithComponents)
                {
                    if (meshCollider.gameObject.Equals(checkedObject))
                    {
                        Debug.LogError($"You are using more then one mesh collider on GameObject with name: \"{meshCollider.name}\". You can use only one mesh collider on the save GameObject");
                        return false;
                    }
                }
                
                gameObjectWithComponents.Add(meshCollider.gameObject);
            }
            gameObjectWithComponents.Clear();

            return true;
        }

        /// <summary>
        /// Reads a threshold that may hold one value per mode as a "a|b" string. For example,
        /// "50000|80000" gives 80000 for mode index 1. If splitting, parsing or indexing fails, it
        /// falls back to converting the rule value straight to int, and an exception from that
        /// fallback is not caught.
        /// </summary>
        private int ParseRule(RulesValueByMessageType rule, BuildingItemValidationMode validationMode)
        {
            int result;

            try
            {
                string value = (string) rule;

                var strings = value.Split('|');
                List<int> values = strings.Select(int.Parse).ToList();

                result = values[(int) validationMode];
            }
            catch (System.Exception)
            {
                result = (int) rule;
            }

            return result;
        }
        
        /// <summary>
        /// Builds the message for one rule. The PRICE rule returns null. The rule's value type
        /// decides which branch runs, and the stored measurement is compared with the thresholds
        /// for three message types.
        /// </summary>
        public override ValidationMessage GetValidationResult(RulesItemByRuleType rules)
        {
            if (rules.Type == (int) BuildingItemValidationRulesType.PRICE) return null;

            var validationMessage = new ValidationMessage();
            var rulesType = rules.GetRulesType<BuildingItemValidationRulesType>();
            string currentRuleValueAlias = ValidationRulesTypeHelper.ToAlias(rulesType);

            var currentRuleValueType = rules.GetValueType(BundleType);
            
            string currentRuleValue = GeneralInfo.GetInfoByRuleType(rules.Type, BundleType);
            var realError = rules.GetValueByType(ValidationMessageType.ERROR);
            var exception = rules.GetValueByType(ValidationMessageType.EXCEPTION);
            var info = rules.GetValueByType(ValidationMessageType.INFO);

            // Integer rules fall into bands. A value below the EXCEPTION threshold gives INFO, a
            // value from EXCEPTION up to but not including ERROR gives EXCEPTION, and a value at
            // or above ERROR gives ERROR. The INFO threshold is only shown as the "Excellent
            // value". For example, with thresholds 50000 and 100000, 70000 triangles gives
            // EXCEPTION.
            if (currentRuleValueType == typeof(string))
            {
                // A missing measurement is treated as 0.
                if (string.IsNullOrEmpty(currentRuleValue)) currentRuleValue = "0";
                
                int currentRuleInt = int.Parse(currentRuleValue);

                int resultInfo = ParseRule(info, ValidationMode);
                int resultException = ParseRule(exception, ValidationMode);
                int resultRealError = ParseRule(realError, ValidationMode);

                switch (rulesType)
                {
                    // Shader-based rules use wording about limitations and report the value of the
                    // most complex shader, because their measurement is a maximum over materials.
                    case BuildingItemValidationRulesType.NUMBER_OF_PASSES:
                    case BuildingItemValidationRulesType.TEXTURE_RESOLUTION:
                    case BuildingItemValidationRulesType.RENDER_QUEUE:
                        // The checks run in order, so if the EXCEPTION threshold were above the
                        // ERROR threshold, a value below EXCEPTION would still give INFO.
                        if (currentRuleInt < resultException)
                        {
                            validationMessage.MsgType = ValidationMessageType.INFO;
                            validationMessage.Title = $"{currentRuleValueAlias} limitations info";
                            validationMessage.Message = $"{currentRuleValueAlias} limitations in shaders are not exceeded";
                        }
                        else if (currentRuleInt >= resultException && currentRuleInt < resultRealError)
                        {
                            validationMessage.MsgType = ValidationMessageType.EXCEPTION;
                            validationMessage.Title = $"{currentRuleValueAlias} limitations info";
                            validationMessage.Message = $"{currentRuleValueAlias} limitations in shaders are acceptable, but it affects the price calculation. The most complicated shader has {currentRuleValue} {currentRuleValueAlias}. Excellent value - {resultInfo}";
                        }
                        else if (currentRuleInt >= resultRealError)
                        {
                            validationMessage.MsgType = ValidationMessageType.ERROR;
                            validationMessage.Title = $"{currentRuleValueAlias} limitations info";
                            validationMessage.Message = $"{currentRuleValueAlias} value out of limitation. The most complicated shader has {currentRuleValue} {currentRuleValueAlias}. Excellent value - {resultInfo}";
                        }
                        break;
                    default:
                        if (currentRuleInt < resultException)
                        {
                            validationMessage.MsgType = ValidationMessageType.INFO;
                            validationMessage.Title = $"{currentRuleValueAlias} count info";
                            validationMessage.Message = $"{currentRuleValueAlias} count are OK";
                        }
                        else if (currentRuleInt >= resultException && currentRuleInt < resultRealError)
                        {
                            validationMessage.MsgType = ValidationMessageType.EXCEPTION;
                            validationMessage.Title = $"{currentRuleValueAlias} count exception";
                            validationMessage.Message = $"{currentRuleValueAlias} count are acceptable. Your model use {currentRuleValue} {currentRuleValueAlias}. Excellent value - {resultInfo}";
                        }
                        else if (currentRuleInt >= resultRealError)
                        {
                            validationMessage.MsgType = ValidationMessageType.ERROR;
                            validationMessage.Title = $"{currentRuleValueAlias} count error";
                            validationMessage.Message = $"{currentRuleValueAlias} count out of limitation. Your model use {currentRuleValue} {currentRuleValueAlias}. Excellent value - {resultInfo}";

                        }

                        break;
                }
            }

            if (currentRuleValueType == typeof(float))
            {
                if (string.IsNullOrEmpty(currentRuleValue)) currentRuleValue = "0";
                
                float.Parse(currentRuleValue); 
            }
            
            // Boolean rules start as INFO "OK" and change only when the measured value is true.
            // They then take the first message type whose rule flag is true, checking INFO, then
            // EXCEPTION, then ERROR. For example, a true value with INFO false and EXCEPTION true
            // gives EXCEPTION.
            if (currentRuleValueType == typeof(bool))
            {
                if (string.IsNullOrEmpty(currentRuleValue)) currentRuleValue = "False";
                
                var result = bool.Parse(currentRuleValue);

                validationMessage.MsgType = ValidationMessageType.INFO;
                validationMessage.Title = $"{currentRuleValueAlias} info";
                validationMessage.Message = $"{currentRuleValueAlias} are OK";

                if (result && (bool) info)
                {
                    validationMessage.MsgType = ValidationMessageType.INFO;
                    validationMessage.Title = $"{currentRuleValueAlias} info";
                    validationMessage.Message = $"{currentRuleValueAlias} are OK";
                }
                else if (result && (bool) exception)
                {
                    validationMessage.MsgType = ValidationMessageType.EXCEPTION;
                    validationMessage.Title = $"{currentRuleValueAlias} exception";
                    validationMessage.Message = $"{currentRuleValueAlias} are good. Your model's {currentRuleValueAlias} is {currentRuleValue}. Excellent value - {(string) info}";
                }
                else if (result && (bool) realError)
                {
                    validationMessage.MsgType = ValidationMessageType.ERROR;
                    validationMessage.Title = $"{currentRuleValueAlias} error";
                    validationMessage.Message = $"{currentRuleValueAlias} are medium. Your model's {currentRuleValueAlias} is {currentRuleValue}. Excellent value - {(string) info}";
                }
            }

            return validationMessage;
        }

        /// <summary>
        /// The only build preparation for this item is replacing its LOD group.
        /// </summary>
        public override void PrepareComponentsForBuild()
        {
            SetupLodGroup();
        }

        /// <summary>
        /// Destroys at once every active interaction component in the hierarchy whose target object
        /// is not referenced by any InteractionsObj entry. Each removal is logged with the
        /// component's object name.
        /// </summary>
        public void ClearUnconnectedInteractions()
        {
            var allInteractions = GetComponentsInChildren<BuildingInteractionConfigBase>();

            foreach (var interaction in allInteractions)
            {
                if (InteractionsObj.Any(item=> item.InteractionObj == interaction.InteractionObj.InteractionObj) == false)
                {
                    Debug.Log("Remove unconnected interaction on " + interaction.name);
                    DestroyImmediate(interaction);
                }
            }
        }

        public void ClearLodObject()
        {
            LODObject = null;
        }

        /// <summary>
        /// Matches on the selected transform's GameObject. A null selection or an empty list
        /// returns false.
        /// </summary>
        public bool IsContainsInteractionObj(Transform selectedObject)
        {
            if(IsEmptyInteractions() || selectedObject == null) return false;
            var result = InteractionsObj.Find(x => x.InteractionObj == selectedObject.gameObject);
            return result != null;
        }

        /// <summary>
        /// An empty list counts as done. The loop stops at the first interaction whose Validate
        /// reports invalid.
        /// </summary>
        public bool IsAllInteractionSetupDone()
        {
            if (IsEmptyInteractions()) return true;

            foreach (var interaction in InteractionsObj)
            {
                if (interaction.Validate().isValid == false) return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the longest clip on any animator, inactive ones included, and skips animators that
        /// have no controller. A clip of exactly 20 seconds already returns true.
        /// </summary>
        public bool CheckLongAnimations()
        {
            float maxAnimationLength = 0;

            var animators = GetComponentsInChildren<Animator>(true).ToList();

            for (int i = 0; i < animators.Count; i++)
            {
                if (animators[i].runtimeAnimatorController == null) continue;

                var animationClips = animators[i].runtimeAnimatorController.animationClips;
               
                for (int j = 0; j < animationClips.Length; j++)
                {
                
                    var length = animationClips[j].length;

                    if (maxAnimationLength < length)
                    {
                        maxAnimationLength = length;
                    }
                }
            }

            return maxAnimationLength >= WARNING_ANIMATION_TIME;
        }

        /// <summary>
        /// Parses with the invariant culture so that "0.002" reads the same in every locale. "5|7"
        /// gives the entry at the mode's index. A single value such as "10" fails indexing for mode
        /// 1 and is then parsed whole, so it applies to every mode.
        /// </summary>
        private float ParsePrice(string price, BuildingItemValidationMode validationMode)
        {
            float result;

            try
            {
                var strings = price.Split('|').ToList();
                float[] values = new float[strings.Count];

                for (int i = 0; i < strings.Count; i++)
                {
                    values[i] = float.Parse(strings[i], CultureInfo.InvariantCulture.NumberFormat);
                }

                result = values[(int) validationMode];
            }
            catch (System.Exception)
            {
                result = float.Parse(price, CultureInfo.InvariantCulture.NumberFormat);
            }

            return result;
        }

        /// <summary>
        /// Adds one line to the per-rule price breakdown kept in CalculatedPriceConfig.
        /// </summary>
        private void SetupCalculatedConfig(BuildingItemValidationRulesType rule, int value)
        {
            this.CalculatedPriceConfig.PriceParameters.Add(new CalculatedPriceParameterConfig
            {
                ParameterType = rule,
                Price = value
            });
        }

        /// <summary>
        /// Reads the PRICE rule's INFO value as a JSON ItemPriceConfig. If there is no rules object
        /// or the value is empty, it returns and the previous price breakdown stays as it was. Each
        /// listed parameter adds a rounded charge, and their sum becomes TotalPrice.
        /// </summary>
        private void CountPrice(RulesObject rulesObject)
        {
            var priceRules = rulesObject?.GetRulesValue(BundleObjectType.BUILDING_ITEM, (int) BuildingItemValidationRulesType.PRICE, ValidationMessageType.INFO);
            if (string.IsNullOrEmpty(priceRules?.Value)) return;
            var itemPriceConfig = JsonConvert.DeserializeObject<ItemPriceConfig>(priceRules?.Value);
            ItemPriceConfig = itemPriceConfig;

            int totalPrice = 0;

            CalculatedPriceConfig.PriceParameters = new List<CalculatedPriceParameterConfig>();

            // Collects non-null material slots with repeats. The pass, texture and render-queue
            // charges below are made per slot, so a shared material is charged once for each slot
            // that uses it.
            List<Material> materials = new List<Material>();
            foreach (var renderer in GetAllRenderers())
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material == null)
                    {
                        continue;
                    }

                    materials.Add(material);
                }
            }

            foreach (var priceParameter in itemPriceConfig.PriceParameters)
            {
                string value = GeneralInfo.GetInfoByRuleType((int) priceParameter.ParameterType, BundleObjectType.BUILDING_ITEM);
                // A parameter whose stored measurement does not parse as a float is skipped and
                // adds no breakdown entry.
                if (!float.TryParse(value, out float floatValue))
                {
                    continue;
                }

                float price = ParsePrice(priceParameter.Price, ValidationMode);

                int calculatedPrice = 0;

                switch (priceParameter.ParameterType)
                {
                    case BuildingItemValidationRulesType.NUMBER_OF_PASSES:
                        // Charges each material for every pass above the INFO threshold, rounding
                        // per material. For example, with a threshold of 2 and a price of 3,
                        // materials with 4 and 1 passes add (4−2)×3 = 6 and 0.
                        int passRuleValueInfo = (int) rulesObject.GetRulesValue(BundleObjectType.BUILDING_ITEM, (int) priceParameter.ParameterType, ValidationMessageType.INFO);
                        calculatedPrice = 0;
                        foreach (var material in materials)
                        {
                            int difference = material.passCount - passRuleValueInfo;
                            if (difference > 0)
                            {
                                calculatedPrice += Mathf.RoundToInt(difference * price);
                            }
                        }

                        SetupCalculatedConfig(priceParameter.ParameterType, calculatedPrice);
                        totalPrice += calculatedPrice;
                        break;

                    case BuildingItemValidationRulesType.TEXTURE_RESOLUTION:
                        // Charges the price once for every texture property whose texture reaches
                        // the EXCEPTION threshold in width or height. For example, with a
                        // threshold of 2048 and a price of 5, two 2048 textures add 10.
                        int resolutionRuleValueException = (int) rulesObject.GetRulesValue(BundleObjectType.BUILDING_ITEM, (int) priceParameter.ParameterType, ValidationMessageType.EXCEPTION);
                        calculatedPrice = 0;

                        foreach (var material in materials)
                        {
                            var texturePropertyNames = material.GetTexturePropertyNames();
                            foreach (var texturePropertyName in texturePropertyNames)
                            {
                                Texture texture = material.GetTexture(texturePropertyName);
                                if (texture != null)
                                {
                                    if (resolutionRuleValueException <= texture.width || resolutionRuleValueException <= texture.height)
                                    {
                                        calculatedPrice += Mathf.RoundToInt(price);
                                    }
                                }
                            }
                        }

                        SetupCalculatedConfig(priceParameter.ParameterType, calculatedPrice);
                        totalPrice += calculatedPrice;
                        break;

                    case BuildingItemValidationRulesType.RENDER_QUEUE:
                        // Charges the price for each material slot whose render queue is strictly
                        // above the INFO threshold. A queue equal to the threshold is free.
                        int renderQueueRuleValueInfo = (int) rulesObject.GetRulesValue(BundleObjectType.BUILDING_ITEM, (int) priceParameter.ParameterType,
                            ValidationMessageType.INFO);
                        calculatedPrice = 0;
                        foreach (var material in materials)
                        {
                            if (renderQueueRuleValueInfo < material.renderQueue)
                                calculatedPrice += Mathf.RoundToInt(price);
                        }

                        SetupCalculatedConfig(priceParameter.ParameterType, calculatedPrice);
                        totalPrice += calculatedPrice;
                        break;

                    // These rules charge measured count × price, and half of that when a LOD
                    // object is set. For example, 12000 triangles at 0.002 cost 24, or 12 with a
                    // LOD object.
                    case BuildingItemValidationRulesType.POLYGONS:
                    case BuildingItemValidationRulesType.MESHES:
                    case BuildingItemValidationRulesType.MATERIAL_SLOTS:
                        calculatedPrice = 0;
                        if (LODObject == null)
                        {
                            calculatedPrice += DefaultPriceCalculation(floatValue, price);
                        }
                        else
                        {
                            calculatedPrice += LODPriceCalculation(floatValue, price);
                        }

                        SetupCalculatedConfig(priceParameter.ParameterType, calculatedPrice);
                        totalPrice += calculatedPrice;
                        break;
                    // Any other listed rule charges count × price. For example, 3 box colliders at
                    // a price of 1 add 3.
                    default:
                        calculatedPrice = 0;

                        calculatedPrice += DefaultPriceCalculation(floatValue, price);
                        SetupCalculatedConfig(priceParameter.ParameterType, calculatedPrice);
                        totalPrice += calculatedPrice;
                        break;
                }
            }


            CalculatedPriceConfig.TotalPrice = totalPrice;
        }

        private int DefaultPriceCalculation(float count, float price)
        {
            // Mathf.RoundToInt sends exact .5 results to the nearest even integer, so a raw charge
            // of 2.5 becomes 2.
            return Mathf.RoundToInt(count * price);
        }

        private int LODPriceCalculation(float count, float price)
        {
            return Mathf.RoundToInt(count * price * LOD_PRICE_MODIFIER);
        }

        /// <summary>
        /// Builds a sample price rule set in the JSON shape that CountPrice deserialises and logs
        /// it. The "a|b" entries give one price for each ValidationMode index.
        /// </summary>
        private void GenerateJSONForItemPrice()
        {
            ItemPriceConfig itemPriceConfig = new ItemPriceConfig();
            itemPriceConfig.PriceParameters = new List<ItemPriceParameterConfig>();
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "0.002", //Per Poly
                ParameterType = BuildingItemValidationRulesType.POLYGONS
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "5|7", //Per Part
                ParameterType = BuildingItemValidationRulesType.MESHES
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "4|6", //Per Slot
                ParameterType = BuildingItemValidationRulesType.MATERIAL_SLOTS
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "10", //Per Animator
                ParameterType = BuildingItemValidationRulesType.ANIMATORS
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "50", //Per Light
                ParameterType = BuildingItemValidationRulesType.LIGHTS
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "1", //Per Box Collider
                ParameterType = BuildingItemValidationRulesType.BOX_COLLIDERS
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "5", //Per Mesh Collider
                ParameterType = BuildingItemValidationRulesType.MESH_COLLIDERS
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "3", //Exception value of a Pass
                ParameterType = BuildingItemValidationRulesType.NUMBER_OF_PASSES
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "5|12", //Texture Resolution
                ParameterType = BuildingItemValidationRulesType.TEXTURE_RESOLUTION
            });
            
            itemPriceConfig.PriceParameters.Add(new ItemPriceParameterConfig
            {
                Price = "2", //Render Queue
                ParameterType = BuildingItemValidationRulesType.RENDER_QUEUE
            });

            Debug.Log(JsonConvert.SerializeObject(itemPriceConfig));
        }

        /// <summary>
        /// Accepts the object only if it has no children, exactly one MeshRenderer, a MeshFilter
        /// with a mesh, at most 1000 triangles and exactly one non-null material. Any failed check
        /// logs an error and clears LODObject, leaving _createdLods as it was. On success it strips
        /// components that are not allowed and prepares two LOD levels.
        /// </summary>
        public void SetupLodObject(Transform lodObj)
        {
            LODObject = lodObj;
            if (LODObject.childCount > 0)
            {
                Debug.LogError("You need to remove childs gamaobjects from LOD object");
                LODObject = null;
            }
            else
            {
                MeshRenderer[] lodRenderers = LODObject.GetComponents<MeshRenderer>();
                if (lodRenderers.Length != 1 || LODObject.GetComponent<MeshFilter>() == null || LODObject.GetComponent<MeshFilter>().sharedMesh == null)
                {
                    Debug.LogError("You need setup one mesh renderer and one material for LOD object");
                    LODObject = null;
                }
                else
                {
                    MeshFilter meshFilter = LODObject.GetComponent<MeshFilter>();
                    int trisCount = meshFilter.sharedMesh.triangles.Length / 3;
                    if (trisCount > LOD_POLYGONS_LIMIT)
                    {
                        Debug.LogError($"You can't use more then {LOD_POLYGONS_LIMIT} poligons for LOD object");
                        LODObject = null;
                    }
                    else
                    {
                        List<Material> materials = new List<Material>();
                        foreach (var renderer in lodRenderers)
                        {
                            foreach (var material in renderer.sharedMaterials)
                            {
                                if (material == null)
                                {
                                    continue;
                                }

                                materials.Add(material);
                            }
                        }

                        if (materials.Count != 1)
                        {
                            Debug.LogError("You need setup one mesh renderer and one material for LOD object");
                            LODObject = null;
                        }
                        else
                        {
                            RemoveForbiddenComponents();
                            _createdLods = new LOD[2];
                            // The full-detail level takes every active MeshRenderer under the item
                            // except the LOD object's own renderer, which is removed in case the
                            // LOD object sits inside the hierarchy.
                            List<MeshRenderer> renderersWithoutLOD = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
                            for (int i = 0; i < lodRenderers.Length; i++)
                                renderersWithoutLOD.RemoveAll(item => item == lodRenderers[i]);

                            // Uses the largest world-space half-extent on any axis of any
                            // full-detail renderer, so bigger models switch to the LOD object at a
                            // larger screen height.
                            float bestExtent = 0;

                            foreach (var rendererWithoutLOD in renderersWithoutLOD)
                            {
                                var extents = rendererWithoutLOD.bounds.extents;
                                if (extents.x > bestExtent) bestExtent = extents.x;
                                if (extents.y > bestExtent) bestExtent = extents.y;
                                if (extents.z > bestExtent) bestExtent = extents.z;
                            }

                            float lodExtension = LOD_BOUNDS_BASE_VALUE + bestExtent * LOD_BOUNDS_MULTIPLIER;

                            _createdLods[0] = new LOD(lodExtension, renderersWithoutLOD.ToArray());
                            // A transition height of 0 on the last level keeps the LOD object
                            // visible at any distance instead of culling it.
                            _createdLods[1] = new LOD(0, lodRenderers);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares each component's short type name with the allow list and destroys every
        /// component on the LOD object that does not match. It logs a warning and then the name of
        /// each removed component.
        /// </summary>
        private void RemoveForbiddenComponents()
        {
            if (AllowedComponentsListForLODObject == null || AllowedComponentsListForLODObject.Count <= 0)
                return;
            var components = LODObject.GetComponents<Component>();
            var removeComponents = components.Where(currentComponents =>
                AllowedComponentsListForLODObject.All(allowedComponents => currentComponents.GetType().Name != allowedComponents));
            if (removeComponents != null && removeComponents.Count() > 0)
            {
                Debug.LogWarning("Forbidden scripts and components from LOD Object were removed");
                string logString = "<b><i>List of deleted scripts and components:</i></b>\n";
                foreach (var component in removeComponents)
                {
                    logString += $"Object name - {component.gameObject.name}. Component name - {component.GetType().Name}\n";
                    DestroyImmediate(component);
                }
                Debug.LogWarning(logString);
            }
        }

        /// <summary>
        /// Allowed by short type name only, so only the transform, mesh renderer and mesh filter
        /// stay on the LOD object.
        /// </summary>
        private static readonly List<string> AllowedComponentsListForLODObject = new List<string>
        {
            typeof(Transform).Name,
            typeof(MeshRenderer).Name,
            typeof(MeshFilter).Name,
        };

        /// <summary>
        /// Destroys every existing active LODGroup in the hierarchy first, so only the group added
        /// here remains. If the levels were never prepared on this instance, SetupLodObject runs
        /// again, and if that clears LODObject, no group is added. Bounds are recalculated after
        /// the levels are assigned.
        /// </summary>
        private void SetupLodGroup()
        {
            LODGroup[] lodGroups = gameObject.GetComponentsInChildren<LODGroup>();
            foreach (var lodGroup in lodGroups)
            {
                Debug.Log("LOD group that was not automatically created from LOD menu was removed from gameobject: " + lodGroup.name);
                DestroyImmediate(lodGroup);
            }

            if (LODObject != null && _createdLods == null) SetupLodObject(LODObject);
            if (LODObject != null)
            {
                _lodGroup = gameObject.AddComponent<LODGroup>();
                _lodGroup.SetLODs(_createdLods);
                _lodGroup.RecalculateBounds();
            }
        }
    }
}
