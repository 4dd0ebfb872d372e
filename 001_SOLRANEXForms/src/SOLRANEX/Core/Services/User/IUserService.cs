using System;
using System.Threading.Tasks;
using SOLRANEX.Core.Services.Api;

namespace SOLRANEX.Core.Services.User
{
    /// <summary>
    /// Signs the player in and out of the portal and holds the signed-in player.
    /// </summary>
    public interface IUserService : IService
    {
        /// <summary>
        /// True while a player is signed in.
        /// </summary>
        bool Authenticated { get; }

        /// <summary>
        /// The signed-in player, or null.
        /// </summary>
        User CurrentUser { get; }

        /// <summary>
        /// Raised after a sign-in or sign-out.
        /// </summary>
        event EventHandler<AuthenticationChangedEventArgs> AuthenticationChanged;

        /// <summary>
        /// Signs in with the email (or user name) and password; the messages are the portal's.
        /// </summary>
        Task<ApiResult> Authenticate(string username, string password, bool remember);

        /// <summary>
        /// Signs the player out (the portal's token stops working). promptLogin is passed on in
        /// <see cref="AuthenticationChanged"/>.
        /// </summary>
        Task UnAuthenticate(bool promptLogin);
    }
}
