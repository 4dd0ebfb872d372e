/*
 * Runs the Core user, game, support, content, utility, logging and session services against a
 * portal started in-process. PortalServicesTests shares one PortalFixture across all its tests.
 * Its constructor calls Connect before each test, which reloads the services and clears the auth
 * token, so every test starts signed out. Entry codes come from PortalFixture.Code, which makes a
 * code carrying the wanted prize. PortalSessionTests starts its own portal with a 2-second session
 * lifetime, so it can wait for a session to expire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Portal;
using SOLRANEX.App.Shared.Services.DebugInfo;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Content;
using SOLRANEX.Core.Services.Game;
using SOLRANEX.Core.Services.Support;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Core.Services.Utilities;
using Xunit;

namespace SOLRANEX.Tests.Portal
{
    /// <summary>
    /// The Core services against the portal stand-in started in-process.
    /// </summary>
    public class PortalServicesTests : IClassFixture<PortalFixture>
    {
        private readonly PortalFixture _Portal;

        public PortalServicesTests(PortalFixture portal)
        {
            _Portal = portal;
            // xUnit calls the constructor for every test, so each test starts from freshly loaded,
            // signed-out services.
            _Portal.Connect();
        }

        /// <summary>
        /// Both are resolved on every access, so they always return the services Connect last
        /// loaded.
        /// </summary>
        private static IUserService Users => Resolver.Resolve<IUserService>();
        private static IGamesService Games => Resolver.Resolve<IGamesService>();

        [Theory]
        [InlineData("ann.lee@example.com", "Wildtime1!", null)]
        [InlineData("annlee", "wrong", "The email address or password you entered is incorrect.")]
        [InlineData("", "", "Please enter your email address and password.")]
        public async Task Login_SignsInOrSaysWhy(string user, string password, string error)
        {
            var result = await Users.Authenticate(user, password, true);

            Assert.Equal(error == null, result.Success);
            // A failed sign-in must leave the user signed out.
            Assert.Equal(error == null, Users.Authenticated);
            if (error != null)
            {
                Assert.Equal(error, result.Messages[0].Message);
                return;
            }
            Assert.Equal("Ann", Users.CurrentUser.GetProfileItem<string>("first"));
            Assert.Equal("NG-100001", Users.CurrentUser.Profile["ng_id"]);
        }

        [Fact]
        public async Task Logout_EndsTheToken()
        {
            await Users.Authenticate("annlee", "Wildtime1!", true);
            // The token is kept so it can be tried again after logout.
            var token = SOLRANEX.Core.Services.Api.AApiService.AuthToken;
            var changes = new List<AuthenticationChangedEventArgs>();
            // The handler is attached after sign-in, so only the logout's change is recorded;
            // Single also asserts that there was exactly one.
            Users.AuthenticationChanged += (s, e) => changes.Add(e);

            await Users.UnAuthenticate(true);

            Assert.False(Users.Authenticated);
            Assert.True(changes.Single().PromptLogin);
            // Putting the old token back and calling the portal shows that the portal itself ended
            // the token, not just the client.
            SOLRANEX.Core.Services.Api.AApiService.AuthToken = token;
            Assert.False((await Games.Unplayed("wildtime")).Success);
        }

        [Fact]
        public async Task SubmitEntry_AcceptsOnceAndLocksOnTheThirdInvalid()
        {
            await Users.Authenticate("bobdiaz", "Lucky7777", true);
            // Code(2) carries the $5 prize.
            var code = PortalFixture.Code(2);

            var valid = await Games.SubmitEntry("wildtime", "343", "", "", "", code);
            // Reusing an accepted code is invalid, and it counts toward the lock.
            var used = await Games.SubmitEntry("wildtime", "343", "", "", "", code);
            var badCode = await Games.SubmitEntry("wildtime", "343", "", "", "", "ABCDEFGHIJ");
            // This is the third invalid entry (reused code, bad code, unknown game), so it already
            // reports the lock.
            var badGame = await Games.SubmitEntry("wildtime", "999", "", "", "", PortalFixture.Code(1));
            // Once locked, even a fresh valid code is refused.
            var locked = await Games.SubmitEntry("wildtime", "343", "", "", "", PortalFixture.Code(1));

            Assert.True(valid.Success);
            Assert.Equal("$5", valid.Data.Game.Prize);
            // Single requires exactly one success message.
            Assert.Equal("Your entry was accepted. You have earned 1 bonus play.", valid.Messages.Single(m => m.Type == "Success").Message);
            Assert.All(new[] { used, badCode }, r => Assert.Equal("The entry code or game number you entered is not valid.", r.Messages[0].Message));
            Assert.All(new[] { badGame, locked }, r => Assert.StartsWith("Your account has been locked.", r.Messages[0].Message));
            Assert.False(used.Success || badCode.Success || badGame.Success || locked.Success);
        }

        [Fact]
        public async Task Games_UnplayedNextReplayUpdateHistory()
        {
            await Users.Authenticate("cara.ng@example.com", "Bonus2026", false);
            // Before any play, History carries a notice.
            Assert.NotNull((await Games.History("wildtime")).Data.Notice);
            // Code(3) wins a coupon and Code(2) wins $5.
            var first = (await Games.SubmitEntry("wildtime", "343", "", "", "", PortalFixture.Code(3))).Data.Game;
            var second = (await Games.SubmitEntry("wildtime", "343", "", "", "", PortalFixture.Code(2))).Data.Game;

            var unplayed = (await Games.Unplayed("wildtime")).Data;
            // Both entries are unplayed, and the first one is the oldest.
            Assert.Equal((2, first.Id), (unplayed.Count, unplayed.Oldest));
            Assert.Equal("Coupon: $2 off", (await Games.Replay("wildtime", first.Id)).Data.Prize);
            // An unknown game id fails instead of returning a prize.
            Assert.False((await Games.Replay("wildtime", 9999)).Success);
            Assert.Equal(second.Id, (await Games.Next("wildtime", first.Id, null)).Data.Next.Id);

            Assert.True((await Games.UpdateGame("343", first.Id, false, true)).Success);
            Assert.True((await Games.UpdateGame("343", second.Id, false, true)).Success);

            // After both updates, nothing follows the first game, and the history notice is gone.
            Assert.Null((await Games.Next("wildtime", first.Id, null)).Data.Next);
            var history = (await Games.History("wildtime")).Data;
            Assert.Null(history.Notice);
            var coupon = history.Items.Single(i => i.Id == first.Id).Coupon;
            Assert.True(coupon.IsValid);
            // The full coupon code is its two parts joined by a hyphen.
            Assert.Equal(coupon.Code, coupon.Code1 + "-" + coupon.Code2);
            // The $5 game has no coupon.
            Assert.Null(history.Items.Single(i => i.Id == second.Id).Coupon);
        }

        [Fact]
        public async Task FunGame_IsIdZeroWithARunningPrize()
        {
            // No sign-in happens here: Connect has already signed out.
            var one = await Games.GetFunGame("wildtime", new List<string> { "343" });
            var two = await Games.GetFunGame("wildtime", new List<string> { "343" });

            Assert.True(one.Data.Fun && one.Data.Id == 0 && one.Data.Plugin == "343");
            // Two calls in a row must give different prizes.
            Assert.NotEqual(one.Data.Prize, two.Data.Prize);
            Assert.Contains("\"fun\":true", one.Data.ToJson());
            // An unknown plugin fails.
            Assert.False((await Games.GetFunGame("wildtime", new List<string> { "999" })).Success);
        }

        [Theory]
        [InlineData("Please say hi", "Thank you for your feedback.")]
        [InlineData("", "Please enter your subject.")]
        public async Task Feedback_NamesTheFirstEmptyField(string subject, string expected)
        {
            var result = await Resolver.Resolve<ISupportService>().SubmitFeedback("Ann Lee", "ann.lee@example.com", subject, "Hello");

            // Only the empty subject fails, and its message names that field.
            Assert.Equal(subject != "", result.Success);
            Assert.Equal(expected, result.Messages[0].Message);
        }

        [Theory]
        [InlineData("rules_1", "<h1>Rules</h1>")]
        [InlineData("no_such_alias", null)]
        public async Task Content_FetchesByAlias(string alias, string start)
        {
            var content = await Resolver.Resolve<IContentService>().Fetch(alias);

            // When content is null, ?. skips the rest of the chain, including start.Length, so a
            // null start is never dereferenced.
            Assert.Equal(start, content?.Content.Substring(0, start.Length));
        }

        [Fact]
        public async Task Ad_AndApps()
        {
            var utilities = Resolver.Resolve<IUtilitiesService>();

            var ad = await utilities.Ad("AppBanner");
            var apps = await utilities.Apps("lottery");

            // The ad image is an absolute URL under the portal's BaseUrl.
            Assert.Equal(_Portal.BaseUrl + "ads/wildtime_banner.png", ad.Image);
            Assert.NotNull(ad.UrlAlt);
            // An unknown placement gives null, not an error.
            Assert.Null(await utilities.Ad("Nowhere"));
            // Exactly one app is expected, with its android schema.
            Assert.Equal("lotteryresults://open", apps.Data.Single().Schemas["android"]);
        }

        [Fact]
        public async Task DebugLogging_PostsTheError()
        {
            Resolver.Resolve<IDebugLoggingService>().LogError("test failure 42");

            // The portal records errors it receives, so the test reads them from the server state.
            var errors = PortalServer.State(_Portal.App).LoggedErrors;
            // LogError is not awaited, so the test polls up to 50 × 100 ms (5 s) for the error to
            // arrive.
            for (int i = 0; i < 50 && !errors.Contains("test failure 42"); i++)
            {
                await Task.Delay(100);
            }
            Assert.Contains("test failure 42", errors);
        }
    }

    /// <summary>
    /// The session's keep-alive against a portal whose sessions live 2 seconds.
    /// </summary>
    public class PortalSessionTests
    {
        [Fact]
        public async Task KeepAlive_RenewsUntilTheLifetimeRunsOut()
        {
            // This test uses its own fixture because it needs a short lifetime; disposing it stops
            // the server.
            using (var portal = PortalFixture.WithSessionLifetime(2))
            {
                portal.Connect();
                var session = Resolver.Resolve<ISessionService>();
                var users = Resolver.Resolve<IUserService>();
                var ended = 0;
                var warned = 0;
                session.SessionEnded += (s, e) => ended++;
                session.SessionWarning += (s, e) => warned++;
                await users.Authenticate("annlee", "Wildtime1!", true);

                // Right after sign-in, well inside the 2-second lifetime, the keep-alive must
                // leave the session running.
                await session.KeepAlive();
                Assert.True(users.Authenticated);
                Assert.Equal(0, ended);

                // After 2.5 s the 2-second session has expired, so the next keep-alive is expected
                // to sign out and raise SessionEnded once.
                await Task.Delay(2500);
                await session.KeepAlive();

                Assert.False(users.Authenticated);
                Assert.Equal(1, ended);
                // Only at least one warning is required, not an exact count.
                Assert.True(warned > 0);
            }
        }
    }
}
