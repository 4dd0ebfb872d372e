/*
 * Authenticate posts the credentials. Only an answer with status 200, a token and a user signs the
 * player in: the token and user are stored, the session countdown starts and AuthenticationChanged
 * is raised. UnAuthenticate clears that state whatever the logout call returns. Both methods reach
 * the countdown only when the resolved ISessionService is the concrete SessionService, because
 * Start and Stop are internal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Support;

namespace SOLRANEX.Core.Services.User
{
    /// <summary>
    /// Signs in through user/login and out through user/logout; the token of the login answer is
    /// sent with every later call, and its session timing starts the <see cref="SessionService"/>.
    /// </summary>
    public class UserService : AApiService, IUserService
    {
        public override Type IService => typeof(IUserService);

        public bool Authenticated => CurrentUser != null;

        public User CurrentUser { get; private set; }

        public event EventHandler<AuthenticationChangedEventArgs> AuthenticationChanged;

        public async Task<ApiResult> Authenticate(string username, string password, bool remember)
        {
            // Null credentials become empty strings, and remember is sent as "1" or "0".
            var form = new Dictionary<string, string>
            {
                { "username", username ?? "" },
                { "password", password ?? "" },
                { "remember", remember ? "1" : "0" },
            };
            var response = await PostAsync<LoginData>("user/login", form);
            var data = response.Data;
            // A 200 answer without a token or user still fails, carrying the portal's messages.
            if (response.StatusCode != 200 || data?.Token == null || data.User == null)
            {
                return new ApiResult(false, response.Messages);
            }

            AuthToken = data.Token;
            // State is set before the event, so handlers already see Authenticated as true. An
            // answer without session timing starts the countdown with lifetime 0, which sets no
            // timer.
            CurrentUser = data.User;
            (Resolver.Resolve<ISessionService>() as SessionService)?.Start(data.Session?.Lifetime ?? 0, data.Session?.Warning ?? 0);
            AuthenticationChanged?.Invoke(this, new AuthenticationChangedEventArgs(true, false));
            return new ApiResult(true, response.Messages);
        }

        public async Task UnAuthenticate(bool promptLogin)
        {
            // The logout call is skipped when no token is held. Its result is not checked, so the
            // token, user and countdown are cleared in every case.
            if (!string.IsNullOrEmpty(AuthToken))
            {
                await PostAsync("user/logout", new Dictionary<string, string>());
            }
            AuthToken = null;
            CurrentUser = null;
            (Resolver.Resolve<ISessionService>() as SessionService)?.Stop();
            AuthenticationChanged?.Invoke(this, new AuthenticationChangedEventArgs(false, promptLogin));
        }

        private class LoginData
        {
            [JsonProperty("token")]
            public string Token { get; set; }

            [JsonProperty("user")]
            public User User { get; set; }

            [JsonProperty("session")]
            public SessionTiming Session { get; set; }
        }

        private class SessionTiming
        {
            [JsonProperty("lifetime")]
            public double Lifetime { get; set; }

            [JsonProperty("warning")]
            public double Warning { get; set; }
        }
    }
}
