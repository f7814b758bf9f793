/*
 * Keeps the editor login and settings in the current user's Windows registry under one subkey,
 * with each value named after its DataKeyType. The user is stored as JSON encoded in Base64, and
 * every User-based property reads and decodes it again on each access. Settings go through
 * ReadValue and WriteValue, which create the subkey when it is absent. The user id comes from the
 * claims of the stored token.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.OpenSea;
using RaldaVio.SDK.EditorSDK.Data;
using RaldaVio.SDK.Validation.Rules;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.EditorSDK.Controllers
{
    /// <summary>
    /// Default data controller
    /// </summary>
    public class DataController
    {

        /// <summary>
        /// Also stamped into every bundle's extra data by BundleObjectAddtionalDataBase.
        /// </summary>
        public const string CURRENT_VERSION_SDK = "0.5.3";

        /// <summary>
        /// Each of these three reads the registry and parses the JSON again; the ?. guards against
        /// a null user.
        /// </summary>
        public static string GetWallet { get { return User?.OpenSeaWallet; } }
        public static string GetToken { get { return User?.Token; } }
        public static string GetAuthor { get { return User?.NickName; } }
        /// <summary>
        /// Nothing is cached, so each access goes to the registry, and malformed stored JSON makes
        /// JsonConvert throw.
        /// </summary>
        public static UserInfoDTO User { get { return JsonConvert.DeserializeObject<UserInfoDTO>(LoadUserInfo()); } }        
        public static VersionSDK CurrentVersionSDK { get { return new VersionSDK(CURRENT_VERSION_SDK); } }
        /// <summary>
        /// Creates the subkey when it is missing so a value can be read. A missing value gives
        /// null, which becomes an empty string.
        /// </summary>
        static string LoadUserInfo()
        {
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(RegistryKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (registry == null)
            {
                registry = Registry.CurrentUser.CreateSubKey(RegistryKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            string val = (string)registry?.GetValue(DataKeyType.USER_INFO.ToString());
            string userJson = ConvertFromBase64String(val);

            registry.Close();
            return userJson;
        }
        static string ConvertFromBase64String(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }

            // Decodes Base64 into UTF-8 text; invalid Base64 throws a FormatException.
            return Encoding.UTF8.GetString(Convert.FromBase64String(input));
        }

        #region Editor session and settings

        private const string RegistryKeyName = @"SOFTWARE\RaldaVio LTD\RaldaVio SDK";

        /// <summary>
        /// Reads the nameid claim from the stored token; null without a user, a token or a
        /// decodable JWT.
        /// </summary>
        public static string GetUserID { get { return DecodeToken(GetToken)?.nameid; } }

        /// <summary>
        /// The SDK version stored in the registry, separate from the CURRENT_VERSION_SDK constant;
        /// empty when never written.
        /// </summary>
        public static string VersionSDK
        {
            get { return (string)ReadValue(DataKeyType.VERSION_SDK, ""); }
            set { WriteValue(DataKeyType.VERSION_SDK, value ?? ""); }
        }

        public static bool RememberMe
        {
            // Stored as the int 0 or 1; defaults to false when absent.
            get { return (int)ReadValue(DataKeyType.REMEMBER_ME, 0) == 1; }
            set { WriteValue(DataKeyType.REMEMBER_ME, value ? 1 : 0); }
        }

        public static bool ShowAtStartUp
        {
            // Defaults to true when nothing is stored.
            get { return (int)ReadValue(DataKeyType.SHOW_AT_STARTUP, 1) == 1; }
            set { WriteValue(DataKeyType.SHOW_AT_STARTUP, value ? 1 : 0); }
        }

        /// <summary>
        /// Removes the stored value of the key; ALL removes every stored value (the login and the settings).
        /// </summary>
        public static void ClearRegistryKey(DataKeyType keyType = DataKeyType.ALL)
        {
            // ALL deletes the whole subkey tree, without an error if it is absent; the next read
            // or write recreates it empty.
            if (keyType == DataKeyType.ALL)
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistryKeyName, false);
                return;
            }

            using (RegistryKey registry = Registry.CurrentUser.CreateSubKey(RegistryKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                // The false argument means a missing value is not an error.
                registry.DeleteValue(keyType.ToString(), false);
            }
        }

        /// <summary>
        /// Stores the logged in user (null forgets it).
        /// </summary>
        internal static void SaveUserInfo(UserInfoDTO user)
        {
            if (user == null)
            {
                ClearRegistryKey(DataKeyType.USER_INFO);
                return;
            }

            // Written as Base64 of the UTF-8 JSON, the same form LoadUserInfo decodes.
            string json = JsonConvert.SerializeObject(user);
            WriteValue(DataKeyType.USER_INFO, Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
        }

        /// <summary>
        /// The claims of a JWT (its middle, base64url part); null when it is not one.
        /// </summary>
        internal static DecodedToken DecodeToken(string token)
        {
            string[] parts = token?.Split('.');
            if (parts == null || parts.Length < 2)
                return null;

            try
            {
                // Converts base64url to Base64 by swapping the URL-safe characters back, then pads
                // to a multiple of four. Example: a 10-character payload gets (4 - 10 % 4) % 4 = 2
                // '=' signs, and a 20-character one gets none.
                string payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return JsonConvert.DeserializeObject<DecodedToken>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the subkey, creating it if needed, for each call and disposes of it afterwards. A
        /// missing value returns the given default, and the callers' casts assume the stored kind
        /// matches.
        /// </summary>
        static object ReadValue(DataKeyType keyType, object defaultValue)
        {
            using (RegistryKey registry = Registry.CurrentUser.CreateSubKey(RegistryKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                return registry.GetValue(keyType.ToString()) ?? defaultValue;
            }
        }

        /// <summary>
        /// SetValue picks the registry value kind from the runtime type, so ints are stored as
        /// DWORDs and strings as string values.
        /// </summary>
        static void WriteValue(DataKeyType keyType, object value)
        {
            using (RegistryKey registry = Registry.CurrentUser.CreateSubKey(RegistryKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                registry.SetValue(keyType.ToString(), value);
            }
        }

        #endregion
    }
}
