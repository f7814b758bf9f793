using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO.BundleObject.Additional;

namespace RaldaVio.SDK.DTO
{
    /// <summary>
    /// Upload metadata of one bundle (kept in PlayerPrefs by the build, sent beside the bundle file)
    /// </summary>
    [Serializable]
    public class UploadedAssetBundleDTO
    {
        public int Id;
        /// <summary>
        /// Enums are written by member name, not number, so renaming a member changes the stored
        /// and uploaded value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public BundleObjectType ContentType;
        [JsonConverter(typeof(StringEnumConverter))]
        public AvatarGenderType Gender;
        public string Name;
        public string Description;
        public bool IsPublic;
        public string Author;
        public string Data;

        public void UpdateData(BundleObjectAddtionalDataBase data)
        {
            // Replaces Data with the object serialized to a JSON string. A null argument gives the
            // text "null".
            Data = JsonConvert.SerializeObject(data);
        }
    }
}
