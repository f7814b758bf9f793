/*
 * Model statistics gathered for a bundle: vertex, triangle and mesh counts, a size, per-rule
 * values kept as strings keyed by rule type, and component counts for display. SetInfoByRuleType
 * writes or overwrites the value for a rule. GetInfoByRuleType reads it back, falling back to
 * "False" or "0" depending on the rule's value type for the bundle type. TryAddComponentInfo
 * copies the stored values of selected avatar rules into ComponentsInfo, so the rule values must
 * be set before it is called.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation.Rules;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace RaldaVio.SDK.DTO.BundleObject
{
    [Serializable]
    public class ModelGeneralInfo
    {
        public long VerticesCount;
        public long TrisCount;
        public int MeshCount;

        [Obsolete("This field is obsolete. Please use new field -> ModelSizeValue")]
        public float ModelSize;
        /// <summary>
        /// Used by GetModelSizeAlias; zero or a negative value falls back to the older ModelSize
        /// float.
        /// </summary>
        public long ModelSizeValue;

        public List<ModelGeneralInfoItem> Generalinfo;
        public List<ModelComponentInfo> ComponentsInfo;
        /// <summary>
        /// Starts both lists empty; the methods below still check the lists for null before using
        /// them.
        /// </summary>
        public ModelGeneralInfo()
        {
            if (Generalinfo == null) Generalinfo = new List<ModelGeneralInfoItem>();
            if (ComponentsInfo == null) ComponentsInfo = new List<ModelComponentInfo>();
        }
        /// <summary>
        /// Example: ModelSizeValue 0 with ModelSize 1.5 gives "1.5 MB"; a positive ModelSizeValue
        /// is formatted by SizeConverter instead.
        /// </summary>
        public string GetModelSizeAlias()
        {            
            // Fix for world serializable - code ModelSize
            if (ModelSizeValue <= 0) return this.ModelSize.ToString() + " MB";
            return SizeConverter.FormatSize(ModelSizeValue).ToString();
        }
        /// <summary>
        /// Updates the first item with the same InfoType, or appends a new one, so this method
        /// never adds a duplicate.
        /// </summary>
        public void SetInfoByRuleType(int rulesType,string value)
        {
            if(Generalinfo == null) Generalinfo = new List<ModelGeneralInfoItem>();
            ModelGeneralInfoItem info = Generalinfo.Find(x=>x.InfoType == rulesType);            
            if(info == null)
            {
                Generalinfo.Add(new ModelGeneralInfoItem(rulesType,value));
            }
            else info.Value = value;

        }
        /// <summary>
        /// The rule type alone is the lookup key; bundleType only matters for choosing the default
        /// when the list is empty or nothing matches.
        /// </summary>
        public string GetInfoByRuleType(int ruleType, BundleObjectType bundleType)
        {

            if (Generalinfo == null || Generalinfo.Count <= 0) return GetDefaultValueByRuleType(ruleType, bundleType);

            ModelGeneralInfoItem info = Generalinfo.Find(x => x.InfoType == ruleType);

            if (info == null) return GetDefaultValueByRuleType(ruleType, bundleType);

            return info.Value;
        }
        /// <summary>
        /// Asks the helper for the rule's value type by casting the int to the bundle's rule enum.
        /// INVENTORY_OBJECT and unknown bundle types keep int. Bool rules default to "False", all
        /// others to "0".
        /// </summary>
        private string GetDefaultValueByRuleType(int ruleType, BundleObjectType bundleType)
        {
            Type type = typeof(int);
            switch (bundleType)
            {
                case BundleObjectType.AVATAR:
                    type = ValidationRulesTypeHelper.GetRuleValueType((AvatarValidationRulesType)ruleType);
                    break;
                case BundleObjectType.BUILDING_ITEM:
                    type =ValidationRulesTypeHelper.GetRuleValueType((BuildingItemValidationRulesType)ruleType);
                    break;
                case BundleObjectType.INVENTORY_OBJECT:
                    break;
                case BundleObjectType.DORRANIX_WORLD:
                    type = ValidationRulesTypeHelper.GetRuleValueType((DorranixWorldValidationRulesType)ruleType);
                    break;
            }                       
            if (type == typeof(bool)) return "False";
            return "0";            
        }
        /// <summary>
        /// Empties the list, or creates it when null, so the following TryAddComponentInfo calls
        /// start fresh.
        /// </summary>
        public void ClearComponentsInfo()
        { 
            if(ComponentsInfo != null) ComponentsInfo.Clear(); 
            else ComponentsInfo = new List<ModelComponentInfo>();
        }
        /// <summary>
        /// Does not check for an existing entry, so call ClearComponentsInfo first to avoid
        /// repeats. msgType becomes the entry's InfoLevel, and a non-numeric stored value becomes 0
        /// when ModelComponentInfo parses it.
        /// </summary>
        public void TryAddComponentInfo(BundleObjectType bundleType, int ruleType,int msgType)
        {            
            var (isNeeded, alias, value) = IsNeedAddModelComponentsInfo(bundleType, ruleType);
            if (!isNeeded) return;

            if (ComponentsInfo == null) ComponentsInfo = new List<ModelComponentInfo>();
            ComponentsInfo.Add(new ModelComponentInfo(alias, value, msgType));
        }

        /// <summary>
        /// Only the ten listed avatar count rules produce an entry, labelled with the helper's
        /// count alias. Every other rule and every other bundle type returns false with an empty
        /// alias.
        /// </summary>
        private (bool,string,string) IsNeedAddModelComponentsInfo(BundleObjectType bundleType,int ruleType)
        {
            switch (bundleType)
            {
                case BundleObjectType.AVATAR:
                    AvatarValidationRulesType type = (AvatarValidationRulesType)ruleType;
                    switch (type)
                    {
                        case AvatarValidationRulesType.POLYGONS:
                        case AvatarValidationRulesType.MESHES:
                        case AvatarValidationRulesType.DYNAMIC_BONE_COMPONENTS:                        
                        case AvatarValidationRulesType.ANIMATORS:
                        case AvatarValidationRulesType.BONES:
                        case AvatarValidationRulesType.LIGHTS:
                        case AvatarValidationRulesType.PARTICLE_SYSTEMS:
                        case AvatarValidationRulesType.TRAIL_RENDERERS:
                        case AvatarValidationRulesType.PHYSICS_COLLIDERS:
                        case AvatarValidationRulesType.AUDIO_SOURCES:
                            return (true, ValidationRulesTypeHelper.ToAliasCountInfo(type), GetInfoByRuleType(ruleType, bundleType));                            
                        default:
                            break;
                    }
                    
                    break;
                case BundleObjectType.BUILDING_ITEM:
                    
                    break;
                case BundleObjectType.INVENTORY_OBJECT:
                    break;
                case BundleObjectType.DORRANIX_WORLD:
                    break;
                default:
                    break;
            }
            return (false, string.Empty, "0");
        }
    }
}
