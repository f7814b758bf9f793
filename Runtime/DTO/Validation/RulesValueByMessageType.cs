/*
 * A rule value stored as text for one message type, with implicit conversions that read it as int,
 * float, bool or string.
 */
using System;
using RaldaVio.SDK.Validation.Message;

namespace RaldaVio.SDK.DTO.Validation
{
    [Serializable]
    public class RulesValueByMessageType
    {
        public ValidationMessageType Type;
        public string Value;

        /// <summary>
        /// An empty value or any parse failure yields 0; a null field fails on field.Value inside
        /// the try and also ends as 0.
        /// </summary>
        public static implicit operator int(RulesValueByMessageType field)
        {
            try {
                if (string.IsNullOrEmpty(field.Value)) return 0;
                return int.Parse(field.Value);
            }
            catch (Exception e) {
 
                return 0;
            }
        }
        public static implicit operator float(RulesValueByMessageType field)
        {
            try {
                if (string.IsNullOrEmpty(field.Value)) return 0f;
                // Parses with the invariant culture, so the decimal separator must be a dot; for
                // example, "1.5" gives 1.5 on any machine.
                return float.Parse(field.Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (Exception e) {
                return 0f;
            }
        }
        public static implicit operator bool(RulesValueByMessageType field)
        {
            try {
                if (string.IsNullOrEmpty(field.Value)) return false;
                // bool.Parse accepts only True or False, ignoring case and surrounding white
                // space, so "1" gives false.
                return bool.Parse(field.Value);
            }
            catch (Exception e) {
                return false;
            }
        }
        /// <summary>
        /// Only this conversion returns null for a null field.
        /// </summary>
        public static implicit operator string(RulesValueByMessageType field) => field?.Value;
    }
}
