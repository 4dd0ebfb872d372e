using System;
using Microsoft.AspNetCore.Builder;
using Portal;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Application;

namespace SOLRANEX.Tests.Portal
{
    /// <summary>
    /// Starts the portal stand-in on a free loopback port for a test class, and points the
    /// services at it as MainActivity.SetupIOC does.
    /// </summary>
    public sealed class PortalFixture : IDisposable
    {
        private static int _Codes;

        public PortalFixture()
            : this(null)
        {
        }

        private PortalFixture(int? sessionLifetime)
        {
            App = PortalServer.Start("http://127.0.0.1:0", sessionLifetime: sessionLifetime);
            BaseUrl = PortalServer.BaseUrl(App);
        }

        /// <summary>
        /// A portal whose sessions live <paramref name="sessionLifetime"/> seconds.
        /// </summary>
        public static PortalFixture WithSessionLifetime(int sessionLifetime)
        {
            return new PortalFixture(sessionLifetime);
        }

        public WebApplication App { get; }

        public string BaseUrl { get; }

        /// <summary>
        /// Loads the services afresh (signed out) and sets the portal's addresses.
        /// </summary>
        public void Connect()
        {
            Resolver.AutoLoad();
            Resolver.Resolve<IApplicationService>().SetValue("User-Agent", "Wildtime")
                .SetValue("BaseUrl", BaseUrl).SetValue("ApiUrl", BaseUrl + "api.php/");
            SOLRANEX.Core.Services.Api.AApiService.AuthToken = null;
        }

        /// <summary>
        /// A new valid entry code whose first nine values sum to <paramref name="prize"/> mod 4
        /// (0 none, 1 Free Ticket, 2 $5, 3 coupon): 10th value = sum of the nine mod 36.
        /// </summary>
        public static string Code(int prize)
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            var n = System.Threading.Interlocked.Increment(ref _Codes);
            var head = "";
            for (int i = 0; i < 8; i++, n /= 36)
            {
                head = chars[n % 36] + head;
            }
            var sum = 0;
            foreach (var c in head)
            {
                sum += chars.IndexOf(c);
            }
            var ninth = ((prize - sum) % 4 + 4) % 4;
            return head + chars[ninth] + chars[(sum + ninth) % 36];
        }

        public void Dispose()
        {
            PortalServer.Stop(App);
        }
    }
}
