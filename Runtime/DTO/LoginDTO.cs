using System;

namespace RaldaVio.SDK.DTO
{
    /// <summary>
    /// The user's credentials sent to the identity service.
    /// </summary>
    [Serializable]
    public class LoginDTO
    {
        /// <summary>
        /// Serializable by field name, so renaming a field changes the serialized key.
        /// </summary>
        public string Login;
        public string Password;
    }
}
