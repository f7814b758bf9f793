/*
 * The top-level rule set: a list of rule groups per bundle type. GetRulesValue searches it by
 * bundle, then rule, then message type, returning null at the first level that is missing.
 */
using System;
using System.Collections.Generic;
using RaldaVio.SDK.Validation.Message;
using RaldaVio.SDK.BundleObject;
namespace RaldaVio.SDK.DTO.Validation
{
    [Serializable]
    public class RulesObject
    {
        public List<RulesItemByBundleType> Rules;

        public bool IsEmpty()
        {
            return Rules == null || Rules.Count <= 0;
        }
        public RulesItemByBundleType GetRulesByBundleType(BundleObjectType bundleType)
        {
            if (IsEmpty()) return null;
            return Rules.Find(x => x.Type == bundleType);
        }
        /// <summary>
        /// The message type defaults to INFO, and only the first group for a bundle type is
        /// consulted.
        /// </summary>
        public RulesValueByMessageType GetRulesValue(BundleObjectType bundleType,int ruleType,ValidationMessageType msgType = ValidationMessageType.INFO)
        {
            if (IsEmpty()) return null;
            RulesItemByBundleType bundle = GetRulesByBundleType(bundleType);
            if (bundle == null) return null;
            RulesItemByRuleType item = bundle.GetRuleItemByRule(ruleType);
            if (item == null) return null;
            return item.GetValueByType(msgType);
        }
        /// <summary>
        /// Appends a new empty group without checking, so a second group for the same type is never
        /// reached by GetRulesByBundleType.
        /// </summary>
        public void AddRulesByBundleType(BundleObjectType bundleType)
        {
            if(Rules == null) Rules = new List<RulesItemByBundleType>();
            Rules.Add(new RulesItemByBundleType() { Type = bundleType });
        }
    }
}
