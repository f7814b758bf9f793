/*
 * One validation rule: an int rule type, read as one of the avatar, building-item or world rule
 * enums depending on the bundle type, plus one value per message type. GetRulesType converts the
 * stored int to the requested enum. GetValueType and GetRuleTypeAlias use that to ask the helper
 * for the value type and the display name. AddValue and RemoveItem edit the per-message values
 * that GetValueByType looks up.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO.Validation;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation;
using RaldaVio.SDK.Validation.Message;
using RaldaVio.SDK.Validation.Rules;
using System;
using System.Collections.Generic;

/// <summary>
/// One rule instance
/// </summary>
namespace RaldaVio.SDK.DTO.Validation
{
    [Serializable]
    public class RulesItemByRuleType
    {
        // Validation rule type (one from [AvatarValidationRulesType,BuildingItemValidationRulesType,DorranixWorldValidationRulesType] 
        public int Type;

        /// <summary>
        /// Content of rule for each message type.(By default contains [Error,Warning, Info])
        /// </summary>
        public List<RulesValueByMessageType> Items;           

        /// <summary>
        ///  Get rule value by message type ([Error,Warning,Info])
        /// </summary>
        public RulesValueByMessageType GetValueByType(ValidationMessageType msgType)
        {
            // Returns the first entry with the message type, or null when there is none or the
            // list is empty.
            if (Items == null || Items.Count <= 0) return null;
            return Items.Find(x => x.Type == msgType);
        }

        /// <summary>
        /// Get value rule type
        /// => by default all content for rules is a int type !!! 
        /// =>>> in current version RalroNor(0.4.7) -> version [isSerializedEyeTracking field] is a bool type)
        /// </summary>
        public Type GetValueType(BundleObjectType bundleType)
        {
            // INVENTORY_OBJECT and unknown bundle types fall through to int.
            switch (bundleType)
            {
                case BundleObjectType.AVATAR:                    
                    return ValidationRulesTypeHelper.GetRuleValueType(GetRulesType<AvatarValidationRulesType>());
                case BundleObjectType.BUILDING_ITEM:                                        
                    return ValidationRulesTypeHelper.GetRuleValueType(GetRulesType<BuildingItemValidationRulesType>());
                case BundleObjectType.INVENTORY_OBJECT:                    
                    break;
                case BundleObjectType.DORRANIX_WORLD:                                                            
                    return ValidationRulesTypeHelper.GetRuleValueType(GetRulesType<DorranixWorldValidationRulesType>());
            }            

            return typeof(int);
        }

        /// <summary>
        /// Appends without checking for an existing entry of that type; when two exist,
        /// GetValueByType returns the first.
        /// </summary>
        public void AddValue(ValidationMessageType msg)
        {
            if(Items == null) Items = new List<RulesValueByMessageType>();
            Items.Add(new RulesValueByMessageType() { Type = msg });
        }
        /// <summary>
        /// Removes only the first entry with the message type, and does nothing when there is none
        /// or the list is null or empty.
        /// </summary>
        public void RemoveItem(ValidationMessageType msg)
        {
            RulesValueByMessageType item = GetValueByType(msg);
            if(item == null) return;
            Items.Remove(item);
        }
        /// <summary>
        /// Gives an empty string for INVENTORY_OBJECT and unknown bundle types.
        /// </summary>
        public string GetRuleTypeAlias(BundleObjectType bundleType)
        {
            switch (bundleType)
            {
                case BundleObjectType.AVATAR:
                    return ValidationRulesTypeHelper.ToAlias(GetRulesType<AvatarValidationRulesType>());                    
                case BundleObjectType.BUILDING_ITEM:                    
                    return ValidationRulesTypeHelper.ToAlias(GetRulesType<BuildingItemValidationRulesType>());
                case BundleObjectType.INVENTORY_OBJECT:
                    break;
                case BundleObjectType.DORRANIX_WORLD:                    
                    return ValidationRulesTypeHelper.ToAlias(GetRulesType<DorranixWorldValidationRulesType>());
            }

            return string.Empty;            
        }
        /// <summary>
        /// Enum.ToObject accepts any int, so a number with no named member still yields a T value;
        /// T must be an enum type, or Enum.ToObject throws.
        /// </summary>
        public T GetRulesType<T>()
        {
            return (T)Enum.ToObject(typeof(T), Type);
        }
    }
}
