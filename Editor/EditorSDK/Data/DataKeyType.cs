using System;

namespace RaldaVio.SDK.EditorSDK.Data
{ 
    /// <summary>
    /// Describes keys of stored editor data.
    /// </summary>
    [Serializable]
    public enum DataKeyType
    {
        /// <summary>
        /// Each key is a distinct bit starting at 2; value 1 is unused.
        /// </summary>
        VERSION_SDK         = 1 << 1,
        USER_INFO           = 1 << 2,
        SHOW_AT_STARTUP     = 1 << 3,
        REMEMBER_ME         = 1 << 4,
        /// <summary>
        /// ALL is a separate bit, 32, not the other keys combined.
        /// </summary>
        ALL                 = 1 << 5
    }
}
