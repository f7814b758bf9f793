/*
 * Serializable price table: a list of integer prices, each keyed by a
 * BuildingItemValidationRulesType, alongside an integer TotalPrice.
 */
using System.Collections.Generic;
using RaldaVio.SDK.Validation.Rules;

namespace RaldaVio.SDK
{
    [System.Serializable]
    public class CalculatedPriceConfig
    {
        public List<CalculatedPriceParameterConfig> PriceParameters;
        public int TotalPrice;
    }
    [System.Serializable]
    public class CalculatedPriceParameterConfig
    {
        public BuildingItemValidationRulesType ParameterType;
        public int Price;
    }
}
