using System;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Controllers
{
    /// <summary>
    /// Logs the user in and out against the identity service; the session is kept by <see cref="DataController"/>.
    /// </summary>
    public static class LoginController
    {
        #region Properties

        /// <summary>
        /// A user is stored and the token has not expired. An expired login is forgotten and the user is asked to log in again.
        /// </summary>
        public static bool IsLoggedIn
        {
            // exp is compared in Unix seconds, and a token that cannot be decoded counts as
            // expired. Clearing the user means only the first read after expiry opens the window;
            // later reads stop at the null check.
            get
            {
                var user = DataController.User;
                if (user == null || string.IsNullOrEmpty(user.Token))
                    return false;

                var token = DataController.DecodeToken(user.Token);
                if (token != null && token.exp > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                    return true;

                DataController.SaveUserInfo(null);
                Debug.LogWarning("Your login has expired. Please log in again.");
                WindowGenerator.GenerateWindow(WindowType.RELOGIN_INFO);
                return false;
            }
        }

        #endregion

        #region Login logic

        /// <summary>
        /// Posts the credentials to the identity service. If the answer has no token, or the
        /// request itself fails, onLoggedIn is never called.
        /// </summary>
        public static void Login(LoginDTO loginData, Action<UserInfoDTO> onLoggedIn)
        {
            var request = new EditorRequestController();
            request.SendRequest(URLContainer.BASE_IDENTITY_ADDRESS + URLContainer.LOGIN, result =>
            {
                var user = result.GetFromJsonData<UserInfoDTO>();
                if (user == null || string.IsNullOrEmpty(user.Token))
                {
                    Debug.LogError("Login error : " + result.GetData);
                    return;
                }

                // The caller gets the user before the session is stored, so a window never sees a session without its user.
                onLoggedIn?.Invoke(user);
                DataController.SaveUserInfo(user);
                Debug.Log($"Logged in as {user.NickName}.");
            }, loginData);
        }

        /// <summary>
        /// Only forgets the local session; nothing is sent to the server.
        /// </summary>
        public static void LogOut()
        {
            DataController.SaveUserInfo(null);
        }

        #endregion
    }
}
