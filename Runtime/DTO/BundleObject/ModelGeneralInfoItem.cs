/*
 * A single stored rule value: the rule type as an int and its value as text, as kept by
 * ModelGeneralInfo.
 */
using System;


namespace RaldaVio.SDK.DTO.BundleObject
{
    [Serializable]
    public class ModelGeneralInfoItem
    {
        public int InfoType;
        public string Value;

        public ModelGeneralInfoItem() { }
        public ModelGeneralInfoItem(int infoType,string value)
        {
            this.InfoType = infoType;
            this.Value = value;
        }
    }
}
