using System;

namespace RaldaVio.SDK.DTO
{
    /// <summary>
    /// The logged in user, as the identity service answers a login.
    /// </summary>
    [Serializable]
    public class UserInfoDTO
    {
        /// <summary>
        /// Token is decoded by DataController as a JWT to get the user id.
        /// </summary>
        public string UserName;
        public string NickName;
        public string OpenSeaWallet;
        public string Token;
    }
}
