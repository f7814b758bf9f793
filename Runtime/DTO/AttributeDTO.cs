using System;

namespace RaldaVio.SDK.DTO
{
    /// <summary>
    /// One attribute of avatar / building (trait name and yes / no value)
    /// </summary>
    [Serializable]
    public class AttributeDTO
    {
        public string Trait_type;
        public string Value;

        public AttributeDTO(string value, string trait_type)
        {
            Value = value;
            Trait_type = trait_type;
        }

        /// <summary>
        /// A null or unparseable Value reads as false. SetValue writes "True" or "False", and
        /// TryParse reads both back.
        /// </summary>
        public bool GetValue()
        {
            bool.TryParse(Value, out bool result);
            return result;
        }

        public void SetValue(bool value)
        {
            Value = value.ToString();
        }
    }
}
