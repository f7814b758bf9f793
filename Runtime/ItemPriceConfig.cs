/*
 * Serializable list of per-rule item prices keyed by BuildingItemValidationRulesType, with each
 * price held as a string.
 */
using System.Collections.Generic;
using RaldaVio.SDK.Validation.Rules;

namespace RaldaVio.SDK
{
    [System.Serializable]
    public class ItemPriceConfig
    {
        public List<ItemPriceParameterConfig> PriceParameters;
    }
    [System.Serializable]
    public class ItemPriceParameterConfig
    {
        public BuildingItemValidationRulesType ParameterType;
        public string Price;
    }
}
