/*
 * Serializable building-item data adding price, category and validation mode to the version stamps
 * that the base constructor sets.
 */
using System;

namespace RaldaVio.SDK.DTO.BundleObject.Additional
{
    [Serializable]
    public class BuildingItemAdditionalData: BundleObjectAddtionalDataBase
    {
        public int Price;
        public string Category;
        public BuildingItemValidationMode ValidationMode;
        public BuildingItemAdditionalData()
        {  }
    }
}
