/*
 * Holds the rule items of one bundle type and finds one item by its numeric rule type.
 */
using RaldaVio.SDK.BundleObject;
using System;
using System.Collections.Generic;

/// <summary>
/// Rules of one bundle type
/// </summary>
namespace RaldaVio.SDK.DTO.Validation
{
    [Serializable]
    public class RulesItemByBundleType
    {
        public BundleObjectType Type;

        public List<RulesItemByRuleType> Items;

        public RulesItemByRuleType GetRuleItemByRule(int ruleType)
        {
            // A null or empty list, or no match, gives null; with several matches, Find returns
            // the first.
            if (Items == null || Items.Count <= 0) return null;
            return Items.Find(x => x.Type == ruleType);
        }
    }
}
