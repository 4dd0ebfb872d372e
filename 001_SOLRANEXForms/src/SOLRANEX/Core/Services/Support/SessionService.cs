/*
 * Counts down the signed-in session with a one-shot timer. UserService calls Start after a sign-in
 * and Stop after a sign-out. KeepAlive also calls Start when the portal accepts a keep-alive. When
 * the portal answers 401, KeepAlive signs the player out through IUserService and raises
 * SessionEnded. Start and Stop take the same lock around replacing or disposing the timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.User;

namespace SOLRANEX.Core.Services.Support
{
    /// <summary>
    /// Counts down the signed-in session (started by <see cref="UserService"/> with the login
    /// answer's lifetime and warning) and keeps it alive through session/keepalive.
    /// </summary>
    public class SessionService : AApiService, ISessionService
    {
        private readonly object _Lock = new object();
        private Timer _Timer;

        public override Type IService => typeof(ISessionService);

        public double Lifetime { get; private set; }

        public double Warning { get; private set; }

        public event EventHandler<double> SessionWarning;

        public event EventHandler SessionEnded;

        public async Task KeepAlive()
        {
            var response = await PostAsync<KeepAliveData>("session/keepalive", new Dictionary<string, string>());
            if (response.StatusCode == 200)
            {
                // On 200 the countdown restarts with the portal's new lifetime, or with the last
                // one when the answer has no data, and the same warning. After Stop, Lifetime is
                // 0, so that restart sets no timer. Any status other than 200 or 401 leaves the
                // countdown as it is.
                Start(response.Data?.Lifetime ?? Lifetime, Warning);
            }
            else if (response.StatusCode == 401)
            {
                var userService = Resolver.Resolve<IUserService>();
                // UnAuthenticate stops the countdown itself through the resolver; without a user
                // service, only the countdown is stopped here.
                if (userService != null)
                {
                    await userService.UnAuthenticate(false);
                }
                else
                {
                    Stop();
                }
                SessionEnded?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the countdown: the warning comes lifetime - warning seconds from now.
        /// </summary>
        internal void Start(double lifetime, double warning)
        {
            lock (_Lock)
            {
                Lifetime = lifetime;
                // Warning is capped at the lifetime so the due time never goes below zero. With
                // lifetime 1800 and warning 300, the warning is raised after 1500 s, carrying 300.
                // A warning of 2000 becomes 1800 and fires at once.
                Warning = Math.Min(warning, lifetime);
                _Timer?.Dispose();
                // A lifetime of 0 or less leaves no timer. The period is infinite, so each Start
                // raises the warning at most once, on a timer thread.
                _Timer = lifetime > 0
                    ? new Timer(_ => SessionWarning?.Invoke(this, Warning), null, TimeSpan.FromSeconds(lifetime - Warning), Timeout.InfiniteTimeSpan)
                    : null;
            }
        }

        /// <summary>
        /// Stops the countdown (sign-out).
        /// </summary>
        internal void Stop()
        {
            lock (_Lock)
            {
                _Timer?.Dispose();
                _Timer = null;
                Lifetime = 0;
            }
        }

        private class KeepAliveData
        {
            [JsonProperty("lifetime")]
            public double Lifetime { get; set; }
        }
    }
}
