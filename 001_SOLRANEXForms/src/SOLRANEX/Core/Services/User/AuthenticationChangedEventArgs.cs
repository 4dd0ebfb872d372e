using System;

namespace SOLRANEX.Core.Services.User
{
    /// <summary>
    /// A sign-in or sign-out of <see cref="IUserService"/>.
    /// </summary>
    public class AuthenticationChangedEventArgs : EventArgs
    {
        public AuthenticationChangedEventArgs(bool authenticated, bool promptLogin)
        {
            Authenticated = authenticated;
            PromptLogin = promptLogin;
        }

        public bool Authenticated { get; }

        /// <summary>
        /// On a sign-out: whether the caller asked for the login page to be shown.
        /// </summary>
        public bool PromptLogin { get; }
    }
}
