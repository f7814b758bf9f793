/*
 * Builds the service addresses and a comparable SDK version. URLContainer holds absolute base
 * addresses and relative endpoint paths that callers append to a base. The base addresses go
 * through Address, so one environment variable can redirect them all. VersionSDK parses a dotted
 * version string and compares versions through a single integer.
 */
using System;

namespace RaldaVio.SDK
{
    public class URLContainer
    {
        /// <summary>Environment variable that points every address at one server (e.g. "http://127.0.0.1:5000/"); unset, the addresses below stand.</summary>
        public const string SERVER_URL_VARIABLE = "RALDAVIO_SERVER_URL";
        /// <summary>
        /// Static initializers run in textual order, so this field must stay above the addresses;
        /// placed below them, Address would see null and never redirect.
        /// </summary>
        private static readonly string s_ServerUrl = Environment.GetEnvironmentVariable(SERVER_URL_VARIABLE);

        public static readonly string BASE_IMPORT_ADDRESS = Address("https://import.example/avatars/");
        public static readonly string BASE_IDENTITY_ADDRESS = Address("https://identity.example/Identity/");
        
        /// <summary>
        /// These paths are compile-time constants and are not redirected; only the bases they are
        /// appended to change.
        /// </summary>
        public const string ACTUAL_VERSION_SDK = "api/Version/Current";
        public const string LOGIN = "api/Account/login";
        public const string GET_BUNDLE_INFO_LIST = "api/Bundle/GetBundleInfoList";
        /// <summary>
        /// A path ending in "=" expects its query value appended directly after it.
        /// </summary>
        public const string GET_BUNDLE_INFO_LIST_BY_CONTENT_TYPE = "api/Bundle/GetBundleInfoListByContentType?type=";
        public const string UPLOAD_BUNDLE = "api/Bundle";
        public const string UPLOAD_WORLD_BUNDLE = "api/Bundle/UploadAssetBundleWorld";
        /// <summary>
        /// The {0} placeholder is filled by string.Format with one argument. Address keeps it,
        /// because only the part before the path is rewritten.
        /// </summary>
        public static readonly string BUNDLES_PREVIEW_LINK = Address("https://import.example/assetBundles/{0}.png");
        public const string REMOVE_BUNDLE = "api/Bundle?id=";
        public const string GET_RULES = "api/Rules";
        public const string CHECK_LIMIT_ASSET_BUNDLE = "api/Upload/checkLimitAssetBundle?type=";
        public const string GET_SOLANA_WORLDS = "api/Solana/getSolanaWorldsTypeByUser";
        
        public static readonly string OPEN_SEA_API = Address("https://api.opensea.io/api/v1");
        public const string OPEN_SEA_KEY_HEADER = "X-API-KEY";
        public const string OPEN_SEA_KEY = "YOUR_OPENSEA_API_KEY";

        public const string WORLDS_CONTRACT_ADDRESS = "YOUR_WORLDS_CONTRACT_ADDRESS";

        // An explicit static constructor: the addresses are formed when URLContainer is first used, not earlier.
        static URLContainer()
        {
        }

        // The address itself, or the server of RALDAVIO_SERVER_URL with the same path (e.g. "avatars/").
        private static string Address(string own)
        {
            if (string.IsNullOrEmpty(s_ServerUrl))
                return own;

            // The scheme's "//" is skipped, then everything after the next slash, which ends the
            // host, is kept. If no slash follows, IndexOf gives -1, and the whole string is kept.
            string path = own.Substring(own.IndexOf('/', own.IndexOf("//", StringComparison.Ordinal) + 2) + 1);
            // TrimEnd leaves exactly one slash between server and path, whether or not the
            // variable ends in one.
            return s_ServerUrl.TrimEnd('/') + "/" + path;
        }
    }
    
    public class VersionSDK
    {
        public Int32 Major;
        public Int32 Minor;
        public Int32 Patch;

        public VersionSDK()
        {
        }
        
        /// <summary>
        /// Accepts "major.minor" or "major.minor.patch"; with fewer than two parts, every field
        /// stays zero. A non-numeric part is logged, and the parts parsed before it keep their
        /// values, so "1.x" gives 1.0.0.
        /// </summary>
        public VersionSDK(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                Major = 0;
                Minor = 0;
                Patch = 0;
            }

            try
            {
                string[] parts = version.Split('.');
                if (parts.Length >= 2)
                {
                    Major = Int32.Parse(parts[0]);
                    Minor = Int32.Parse(parts[1]);
                    Patch = parts.Length > 2 ? Int32.Parse(parts[2]) : 0;
                }
            }
            catch(Exception e)
            {
                UnityEngine.Debug.LogError($"Can`t parce version SDK from [{version}]");
            }
        }
        public override string ToString()
        {
            return $"{Major.ToString()}.{Minor.ToString()}.{Patch.ToString()}";
        }
        
        public int ToInt()
        {
            if (string.IsNullOrEmpty(ToString()))
            {
                return 0;
            }

            try
            {
                // Packs the parts into one number, so 1.2.3 gives 1002003; ordering stays exact
                // while Minor and Patch are below 1000.
                return Major * 1000000 + Minor * 1000 + Patch;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// A null on either side makes every operator return false, so a null version is neither
        /// older nor newer.
        /// </summary>
        public static bool operator >(VersionSDK a, VersionSDK b)
        {
            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return false;
            }
            
            return a.ToInt() > b.ToInt();
        }
        public static bool operator >=(VersionSDK a,VersionSDK b)
        {
            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return false;
            }
            
            return a.ToInt() >= b.ToInt();
        }
        public static bool operator <(VersionSDK a,VersionSDK b)
        {
            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return false;
            }
            
            return a.ToInt() < b.ToInt();
        }
        public static bool operator <=(VersionSDK a,VersionSDK b)
        {
            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return false;
            }
            
            return a.ToInt() <= b.ToInt();
        }
    }
}
