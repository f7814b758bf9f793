/*
 * Serializable validation rules grouped by message type. A lookup first finds the group for a
 * ValidationMessageType, then the item for a ValidationRulesType within it, and returns that
 * item's value as a string. When either the group or the item is missing, the lookup returns "0".
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK.EditorSDK.Validation
{
    [Serializable]
    public class ValidationRules
    {
        public List<ValidationRulesByType> RulesByType;

        public ValidationRulesByType GetRulesByType(ValidationMessageType rulesType)
        {
            ValidationRulesByType list = RulesByType.Find(x => x.RulesType == rulesType);
            if (list == null) return null;
            return list;
        }

        public string GetValidationValueByValidationRulesType(ValidationMessageType validationType, SDK.Validation.ValidationRulesType rulesType)
        {
            var list = GetRulesByType(validationType);
            // "0" is returned for a missing group, as for a missing item, so callers cannot tell
            // an absent rule from one whose value is zero.
            if (list == null) return "0";
            return list.GetRulesValueByType(rulesType);
        }
    }

    [Serializable]
    public class ValidationRulesByType
    {
        public ValidationMessageType RulesType;
        /// <summary>
        /// Find is called on these lists without a null check, so the lists must be set, for
        /// example by deserialization, before any lookup.
        /// </summary>
        public List<ValidationRulesItem> RullesItem;
        
        public string GetRulesValueByType(SDK.Validation.ValidationRulesType rulesType)
        {
            var list = RullesItem.Find(x => x.Type == rulesType);
            if (list == null) return "0";
            return list.Value;
        }
    }

    [Serializable]
    public class ValidationRulesItem
    {
        public SDK.Validation.ValidationRulesType Type;
        public string Value;

        public ValidationRulesItem(SDK.Validation.ValidationRulesType rules, string value)
        {
            Type = rules;
            Value = value;
        }
    }
}
