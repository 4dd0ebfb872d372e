/*
 * Drives the running app end to end and checks three areas: the session warning and end popups
 * against a short-lived portal, how analytics events reach the Firebase, Flurry and App Center
 * recorders, and the mobile event log kept in SQLite. The tests share static app state: the
 * Resolver's services, the signed-in user, App.IsExpired, the settings and the popup stack.
 * DisposeAsync therefore calls AppFixture.Reset after each test, and the App collection keeps
 * these tests on the fixture's single running app. Tap finds a control by walking the logical tree
 * and runs its command directly, with no platform touch events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Firebase.Analytics;
using Flurry.Analytics;
using Portal;
using Rg.Plugins.Popup.Services;
using SOLRANEX.App.Droid.Services;
using SOLRANEX.App.Shared.Data;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Services.Mobile;
using SOLRANEX.App.Shared.Views.NotificationViews;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Core.Services.Network;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Controls;
using Xamarin.Forms;
using Xunit;
using AppCenterAnalytics = Microsoft.AppCenter.Analytics.Analytics;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// The session warning and end, analytics through the three services, and the mobile event log.
    /// </summary>
    [Collection("App")]
    public class SessionAnalyticsLogTests : IAsyncLifetime
    {
        /// <summary>
        /// Shared fixture of the App collection; only the mobile log test uses it, to pause and
        /// resume its activity.
        /// </summary>
        private readonly AppFixture _Fixture;

        public SessionAnalyticsLogTests(AppFixture fixture)
        {
            _Fixture = fixture;
        }

        /// <summary>
        /// The app's static instance; the session test reads its IsExpired flag through this and
        /// clears it in its finally block.
        /// </summary>
        private static SOLRANEX.App.Shared.App App => SOLRANEX.App.Shared.App.Instance;

        /// <summary>
        /// Resolved anew on every access, so each use sees whatever the Resolver holds at that
        /// moment rather than a cached instance.
        /// </summary>
        private static IUserService Users => Resolver.Resolve<IUserService>();

        /// <summary>
        /// Runs the command of the first control under root that matches, as a tap does.
        /// </summary>
        private static void Tap(Element root, Func<Element, object, bool> match)
        {
            // Tree yields the root first and then its children depth first, so the first match in
            // that order wins and later matches are never run.
            foreach (var element in StartTests.Tree(root))
            {
                // Only Button and ExImage carry a command here; any other element maps to a null
                // command and is skipped by the check below.
                var (command, parameter) = element switch
                {
                    Button b => (b.Command, b.CommandParameter),
                    ExImage i => (i.Command, i.CommandParameter),
                    _ => ((ICommand)null, null)
                };
                // The match sees both the element and its command parameter, so a caller can pick
                // by button text or by the parameter a menu item passes.
                if (command != null && match(element, parameter))
                {
                    // Runs the command with the control's own parameter and returns at once, so at
                    // most one control fires per call.
                    command.Execute(parameter);
                    return;
                }
            }
            // No element matched, so the test fails here instead of carrying on as if the tap had
            // happened.
            Assert.Fail("No such control.");
        }

        /// <summary>
        /// True only for a MasterItem whose Data is that exact string, such as "play_for_prizes";
        /// any other parameter, null included, gives false.
        /// </summary>
        private static bool Item(object parameter, string data) => parameter is MasterItem m && m.Data as string == data;

        public Task InitializeAsync() => Task.CompletedTask;

        /// <summary>
        /// Runs after every test in this class to put back the shared app state these tests change:
        /// the user, settings, popups and logs.
        /// </summary>
        public Task DisposeAsync() => AppFixture.Reset();

        [Fact]
        public async Task Session_WarningKeepsItAliveARefusedKeepAliveEndsItAndALoginClearsIt()
        {
            // The usual ApiUrl and BaseUrl are saved first so the finally block can restore them
            // even when an assertion fails.
            var settings = Resolver.Resolve<IApplicationService>();
            string apiUrl = settings.RetrieveValue<string>("ApiUrl"), baseUrl = settings.RetrieveValue<string>("BaseUrl");
            // A second portal on a system-chosen port (port 0); its last argument gives the 3 s
            // token lifetime that the warning below is capped at.
            var shortPortal = PortalServer.Start("http://127.0.0.1:0", null, 3);
            var popups = PopupNavigation.Instance;
            try
            {
                var shortBase = PortalServer.BaseUrl(shortPortal);
                // Both settings point at the short portal before the login, so the session token
                // comes from that portal and carries its short lifetime.
                settings.SetValue("ApiUrl", shortBase + "api.php/").SetValue("BaseUrl", shortBase);
                Assert.True((await Users.Authenticate("bob.diaz@example.com", "Lucky7777", false)).Success);

                // The warning (capped at the 3 s lifetime) shows at once; Ok keeps the session alive,
                // which starts the countdown again and brings the next warning.
                await AppFixture.Until(() => popups.PopupStack.LastOrDefault() is SessionWarningNotificationView);
                // A reference to the first warning lets the wait below tell a fresh warning apart
                // from the same one still on the stack.
                var first = popups.PopupStack.Last();
                Tap(first, (e, p) => p as string == "Ok");
                // A count of one holding a different instance shows that Ok closed the old popup
                // and a new one replaced it, rather than stacking on top.
                await AppFixture.Until(() => popups.PopupStack.Count == 1 && popups.PopupStack[0] != first);
                Assert.IsType<SessionWarningNotificationView>(popups.PopupStack[0]);
                Assert.True(Users.Authenticated);
                Assert.False(App.IsExpired);

                // Pages open when the session ends: the menu (Logout) and code entry (Play).
                var root = AppFixture.Navigation.RootPage;
                // Opening Play for Prizes and then the menu leaves both pages reachable, so both
                // can be tapped once the session has ended.
                Tap(root, (e, p) => Item(p, "play_for_prizes"));
                await AppFixture.Until(() => AppFixture.Navigation.CurrentPage is EnterCodesPage);
                // Captured now because CurrentPage changes as soon as the menu opens.
                var codes = AppFixture.Navigation.CurrentPage;
                Tap(root, (e, p) => Item(p, "show"));
                await AppFixture.Until(() => AppFixture.Navigation.CurrentPage is MenuPage);
                var menu = AppFixture.Navigation.CurrentPage;

                // The portal ends the token; the warning's timeout asks for a keep-alive, which is refused.
                using (var client = new HttpClient())
                {
                    // The logout goes straight to the portal with the app's own bearer token,
                    // which ends the token without the app knowing; the empty dictionary still
                    // gives a form-encoded POST body.
                    var request = new HttpRequestMessage(HttpMethod.Post, shortBase + "api.php/user/logout") { Content = new FormUrlEncodedContent(new Dictionary<string, string>()) };
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AApiService.AuthToken);
                    (await client.SendAsync(request)).EnsureSuccessStatusCode();
                }
                // Waits only on the top of the stack; Assert.Single then shows that the end popup
                // replaced the warning instead of covering it.
                await AppFixture.Until(() => popups.PopupStack.LastOrDefault() is SessionEndNotificationView);
                Assert.Single(popups.PopupStack);
                Assert.True(App.IsExpired);
                Assert.False(Users.Authenticated);

                // While expired, Logout and Play do nothing.
                AppFixture.Alerts.Clear();
                // A copy of the navigation stack, so the comparison below is made against the
                // state before the taps and not against the live list.
                var stack = AppFixture.Navigation.Navigation.NavigationStack.ToList();
                Tap(menu, (e, p) => e is Button b && b.Text == "Logout");
                Tap(codes, (e, p) => p as string == "Play");
                // A fixed pause gives any asynchronous handler of the two taps time to raise an
                // alert or navigate; neither may happen.
                await Task.Delay(700);
                Assert.Empty(AppFixture.Alerts);
                Assert.Equal(stack, AppFixture.Navigation.Navigation.NavigationStack);

                // Ok on the end popup closes it, and the stack must be empty before the next
                // login.
                Tap(popups.PopupStack[0], (e, p) => p as string == "Ok");
                await AppFixture.Until(() => popups.PopupStack.Count == 0);

                // A new login (on the usual portal) clears it.
                settings.SetValue("ApiUrl", apiUrl).SetValue("BaseUrl", baseUrl);
                // The login goes to the usual portal, so the logout sent to the short portal has
                // no effect on it.
                Assert.True((await Users.Authenticate("bob.diaz@example.com", "Lucky7777", false)).Success);
                Assert.False(App.IsExpired);
            }
            finally
            {
                // Restores both URLs, clears the expired flag and stops the short portal whether
                // or not the test passed, so later tests see the usual setup.
                settings.SetValue("ApiUrl", apiUrl).SetValue("BaseUrl", baseUrl);
                App.IsExpired = false;
                PortalServer.Stop(shortPortal);
            }
        }

        [Fact]
        public async Task Analytics_APageViewReachesFirebaseFlurryAndAppCenterWithTheUserId()
        {
            // The signed-in account supplies the UserID that the Firebase page view must carry.
            Assert.True((await Users.Authenticate("cara.ng@example.com", "Bonus2026", false)).Success);
            Tap(AppFixture.Navigation.RootPage, (e, p) => Item(p, "buy_online"));
            await AppFixture.Until(() => AppFixture.Navigation.CurrentPage.GetType().Name == "BuyOnlinePage");

            // Takes the last PageView, so PageView events left by earlier pages or tests don't
            // affect the check.
            var firebase = FirebaseAnalytics.LoggedEvents.Last(e => e.Key == "PageView");
            Assert.Equal("Buy Online", firebase.Value["Page"]);
            Assert.Equal("NG-100003", firebase.Value["UserID"]);
            // Flurry gets the page view as an untimed event and App Center under the same key;
            // only the Firebase check reads UserID.
            Assert.Contains(FlurryAgent.Events, e => e.Id == "PageView" && !e.Timed && e.Parameters["Page"] == "Buy Online");
            Assert.Contains(AppCenterAnalytics.TrackedEvents, e => e.Key == "PageView" && e.Value["Page"] == "Buy Online");
        }

        [Theory]
        [InlineData("Submit Code", "You have entered too many invalid codes.", "SubmitCode", "Invalid Code")]
        [InlineData("Submit Code", "The entry code or game number you entered is not valid.", "SubmitCode", "The entry code or game number you entered is not valid.")]
        [InlineData("Login", "invalid codes", "Login", "invalid codes")]
        public void Analytics_FirebaseNamesHaveNoSpacesAndMapsInvalidCodeResultsOfSubmitCode(string id, string result, string name, string expected)
        {
            // Calls the static tracker directly, and each row then reads the newest entry of every
            // recorder.
            SOLRANEXApplication.TrackEvent(id, new Dictionary<string, string> { { "Result", result } });

            // Firebase gets the id with its spaces removed ("Submit Code" becomes "SubmitCode").
            // Only the too-many-invalid-codes result of SubmitCode is renamed to "Invalid Code";
            // another SubmitCode result, and a Login result containing the same words, pass
            // through unchanged.
            var firebase = FirebaseAnalytics.LoggedEvents.Last();
            Assert.Equal(name, firebase.Key);
            Assert.Equal(expected, firebase.Value["Result"]);
            Assert.False(firebase.Value.ContainsKey("UserID"));
            // Flurry and App Center keep the original result and the original id, spaces included.
            Assert.Equal(result, FlurryAgent.Events.Last().Parameters["Result"]);
            Assert.Equal(id, AppCenterAnalytics.TrackedEvents.Last().Key);
        }

        [Fact]
        public void Analytics_TimedEventsGoToFlurryOnly()
        {
            // The counts are taken first so the checks below show that the timed calls added
            // nothing to Firebase or App Center.
            int firebase = FirebaseAnalytics.LoggedEvents.Count, appCenter = AppCenterAnalytics.TrackedEvents.Count;
            SOLRANEXApplication.TrackTimedEvent("Game Time", new Dictionary<string, string> { { "Game", "343" } });
            // Ending the event by the same name is what puts it into Flurry's list of ended timed
            // events.
            SOLRANEXApplication.EndTimedEvent("Game Time");

            var flurry = FlurryAgent.Events.Last();
            Assert.True(flurry.Id == "Game Time" && flurry.Timed && flurry.Parameters["Game"] == "343");
            Assert.Equal("Game Time", FlurryAgent.EndedTimedEvents.Last());
            Assert.Equal(firebase, FirebaseAnalytics.LoggedEvents.Count);
            Assert.Equal(appCenter, AppCenterAnalytics.TrackedEvents.Count);
        }

        [Fact]
        public async Task MobileLog_SleepAndResumeAreLoggedWithTheSessionAndSyncSendsThemAll()
        {
            var mobile = Resolver.Resolve<IMobileService>();
            // Only rows after this count belong to this test; earlier rows come from the app start
            // and from other tests.
            var before = mobile.All().Count;

            // Pausing ends the Flurry session and resuming starts it again, and each of these also
            // writes one log row.
            _Fixture.Activity.PerformPause();
            Assert.False(FlurryAgent.IsSessionActive);
            _Fixture.Activity.PerformResume();
            Assert.True(FlurryAgent.IsSessionActive);

            // The rows are in the app's SQLite file in its personal folder (under the fixture's fresh home).
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Assert.StartsWith(Environment.GetEnvironmentVariable("HOME"), folder);
            Assert.True(File.Exists(Path.Combine(folder, "MIBingoLogs.db3")));
            // Skip(before) leaves just the two rows written by pause and resume, in that order.
            var rows = mobile.All().Skip(before).ToList();
            Assert.Equal(new[] { "OnSleep", "OnResume" }, rows.Select(r => r.EventKey));
            Assert.All(rows, r => Assert.Equal(mobile.SessionID, r.SessionID));
            // Each row carries the connection the network service reports (the machine's interfaces that are up).
            var network = Resolver.Resolve<INetworkService>();
            // The expected value is worked out the way each row's should be: the first reported
            // connection type when connected, otherwise None.
            var connection = network.IsConnected ? network.ConnectionTypes.First() : EConnectionType.None;
            Assert.All(rows, r => Assert.Equal(connection, r.Connection));
            // The OnStart row written at launch carries the current session id too.
            Assert.Contains(mobile.All(), e => e.EventKey == "OnStart" && e.SessionID == mobile.SessionID);

            // Sync sends every stored row, so its first message reports the full row count, not
            // only this test's two rows.
            var sync = await mobile.Sync();
            Assert.True(sync.Success);
            Assert.Equal($"{mobile.All().Count} events logged.", sync.Messages[0].Message);

            // The next app start (a new service on the same database) numbers its session one higher.
            var next = new MobileService();
            // A new service reads the current session id from the same database, so the ids match
            // before it starts; its OnStart then writes a row with the id raised by one.
            Assert.Equal(mobile.SessionID, next.SessionID);
            next.OnStart();
            Assert.Equal(mobile.SessionID + 1, next.All().Last(e => e.EventKey == "OnStart").SessionID);
        }
    }
}
