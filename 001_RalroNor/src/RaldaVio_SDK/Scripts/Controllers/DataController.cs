using DTO;
using Microsoft.Win32;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.OpenSea;
using RaldaVio.SDK.Validation.Rules;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Controllers
{
    /// <summary>
    /// Default data controller
    /// </summary>
    public class DataController
    {

        public const string CURRENT_VERSION_SDK = "0.5.3";

        public static string GetWallet { get { return User.OpenSeaWallet; } }
        public static string GetToken { get { return User.Token; } }
        public static string GetAutor { get { return User.NickName; } }
        public static UserInfoDTO User { get { return JsonConvert.DeserializeObject<UserInfoDTO>(LoadUserInfo()); } }        
        public static VersionSDK CurrentVersionSDK { get { return new VersionSDK(CURRENT_VERSION_SDK); } }
        static string LoadUserInfo()
        {
            string keyname = @"SOFTWARE\RaldaVio LTD\RaldaVio SDK";

            RegistryKey registry = Registry.CurrentUser.OpenSubKey(keyname, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (registry == null)
            {
                registry = Registry.CurrentUser.CreateSubKey(keyname, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            string val = (string)registry?.GetValue("UserInfo");
            string outputCode = ConvertFromBase64String(val);

            registry.Close();
            return outputCode;
        }
        static string ConvertFromBase64String(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }

            byte[] todecode_byte = Convert.FromBase64String(input);
            string decodedText = Encoding.UTF8.GetString(todecode_byte);
            return decodedText;
        }
    }
}
