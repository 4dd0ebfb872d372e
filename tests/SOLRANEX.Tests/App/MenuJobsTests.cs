/*
 * Tests the menu's content pages and the messages their web pages send back to the app. The static
 * helpers Is, New and Menu are also used by other test classes. Is matches a page by its type
 * name, New builds an internal page type by reflection, and Menu goes through the main screen's
 * menu into a target page. The content tests check the portal URL built from BaseUrl and a content
 * alias, and the connection alert shown when the portal can't be reached. They also check how
 * "page", "link", "download" and "close" messages arriving through the web view bridge swap pages,
 * launch URIs, save files or pop back. InvokeAction is called by reflection on fresh pages pushed
 * over the root page.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SOLRANEX.App.Shared.Data;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms.Android.Controls;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static SOLRANEX.Tests.App.AppFixture;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// Menu jobs: the content pages, their page messages and InvokeAction.
    /// </summary>
    [Collection("App")]
    public class MenuJobsTests : IAsyncLifetime
    {
        /// <summary>
        /// Resets on both sides so one test's pages, alerts and sign-in don't reach the next test
        /// in the shared collection.
        /// </summary>
        public Task InitializeAsync() => Reset();

        public Task DisposeAsync() => Reset();

        /// <summary>
        /// Whether the page is the app's page of that name (the app's pages are internal).
        /// </summary>
        public static bool Is(Page page, string name) => page?.GetType().Name == name;

        /// <summary>
        /// Looks the type up by its full name in the assembly that holds MainPage, so internal
        /// pages can be built. Activator picks the constructor that fits the given arguments. An
        /// unknown name gives a null type, which Activator rejects with an exception.
        /// </summary>
        public static Page New(string name, params object[] args) =>
            (Page)Activator.CreateInstance(typeof(MainPage).Assembly.GetType("SOLRANEX.App.Shared.Pages." + name), args);

        /// <summary>
        /// Taps the main screen's Menu button, then the menu's button with the text.
        /// </summary>
        public static async Task Menu(string button)
        {
            // The main screen's menu button is the ExImage whose parameter is a MasterItem with
            // Target "master".
            Tap(Find<ExImage>(Current, i => i.CommandParameter is MasterItem m && m.Target == "master"));
            await AppFixture.Until(() => Is(Current, "MenuPage"));
            var menu = Current;
            Tap(Find<ExButton>(menu, b => b.Text == button));
            // Waits until the menu is both off screen and out of the stack, so the target page has
            // replaced it rather than being pushed on top of it.
            await AppFixture.Until(() => Current != menu && !AppFixture.Navigation.Navigation.NavigationStack.Contains(menu));
            // Callers get control only after this fixed 600 ms pause as well as the stack change.
            await Task.Delay(600);
        }

        /// <summary>
        /// Each button maps to the alias its page must request. The URL is BaseUrl plus
        /// mcontent.html?a=alias&amp;p=1, so Rules gives mcontent.html?a=rules_1&amp;p=1.
        /// </summary>
        [Theory]
        [InlineData("How To Play", "how_to_play_1")]
        [InlineData("Rules", "rules_1")]
        [InlineData("Prize Table", "prizes_1")]
        [InlineData("FAQ's", "faq_1")]
        [InlineData("Terms and Conditions", "terms_of_use")]
        public async Task MenuButton_OpensTheContentPageFromThePortal(string button, string alias)
        {
            await Menu(button);
            var page = Current;
            Assert.True(Is(page, "RemoteContentPage"));
            var vm = (RemoteContentViewModel)page.BindingContext;
            await AppFixture.Until(() => !vm.IsLoading);
            Assert.Equal(Resolver.Resolve<IApplicationService>().RetrieveValue<string>("BaseUrl") + $"mcontent.html?a={alias}&p=1", Web(page).Url);
            Assert.Contains("<h1>", Web(page).Html);
            Assert.Equal(button, Find<SOLRANEX.App.Shared.Views.TopBar>(page).Title);
            // Only MainPage and the content page remain on the stack, so the menu page was
            // replaced and not kept.
            Assert.Equal(new[] { "MainPage", "RemoteContentPage" }, AppFixture.Navigation.Navigation.NavigationStack.Select(p => p.GetType().Name));
        }

        [Fact]
        public async Task ContentPage_WithThePortalDown_PopsAndShowsTheConnectionAlert()
        {
            var app = Resolver.Resolve<IApplicationService>();
            var baseUrl = app.RetrieveValue<string>("BaseUrl");
            // Binding to port 0 lets the OS choose a free loopback port. Stopping the listener
            // right away leaves an address on which nothing listens.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            var down = $"http://{closed.LocalEndpoint}/";
            closed.Stop();
            try
            {
                // Points the app at that address so the Rules page's load fails.
                app.SetValue("BaseUrl", down);
                await Menu("Rules");
                // The content page is expected to pop back to MainPage and raise the connection
                // alert.
                await AppFixture.Until(() => Current is MainPage && AppFixture.Alerts.Count > 0);
                Assert.Equal("We are currently having difficulty connecting to the server. Please try again soon.", AppFixture.Alerts[0].Message);
            }
            finally
            {
                // Puts the real BaseUrl back even when the test fails, because later tests need
                // the portal.
                app.SetValue("BaseUrl", baseUrl);
            }
        }

        // Plays the page's part: a message through the web view's bridge.
        private static void Send(Page page, string name, string info) =>
            ((ExWebViewBridge)Web(page).JavascriptInterfaces[ExWebViewRenderer.BridgeName])
                .Receive(Newtonsoft.Json.JsonConvert.SerializeObject(new { action = "page", data = new { name, info } }));

        /// <summary>
        /// Each target maps to a content alias or a page type. The "history" row first checks the
        /// signed-out alert and then signs in before the real send.
        /// </summary>
        [Theory]
        [InlineData("prizes", "prizes_1")]
        [InlineData("rules", "rules_1")]
        [InlineData("terms", "terms_of_use")]
        [InlineData("how_to_play", "how_to_play_1")]
        [InlineData("faq", "faq_1")]
        [InlineData("feedback", "FeedbackPage")]
        [InlineData("history", "AccountHistoryPage")]
        public async Task PageMessage_Page_SwapsTheContentPageForItsTarget(string target, string expected)
        {
            await Menu("How To Play");
            var page = Current;
            if (target == "history")
            {
                Send(page, "page", "history");
                await AppFixture.Until(() => AppFixture.Alerts.Count == 1);
                Assert.Equal("Please sign in to view your account history.", AppFixture.Alerts[0].Message);
                await Resolver.Resolve<IUserService>().Authenticate("bob.diaz@example.com", "Lucky7777", false);
            }
            Send(page, "page", target);
            // A stack of two means the target replaced the How To Play page instead of stacking on
            // it.
            await AppFixture.Until(() => AppFixture.Navigation.Navigation.NavigationStack.Count == 2 && Current != page);
            // A page target must match by type name; a content target must load its alias. The
            // trailing & keeps a=faq_1& from matching a longer alias such as faq_10.
            await AppFixture.Until(() => Is(Current, expected) || Web(Current).Url?.Contains($"a={expected}&") == true);
        }

        [Fact]
        public async Task PageMessages_CloseLinkAndDownload()
        {
            await Menu("FAQ's");
            var page = Current;
            // A link message must hand its URI to the launcher, which records it in RequestedUris.
            Send(page, "link", "https://example.com/x");
            Assert.Contains("https://example.com/x", Xamarin.Essentials.Launcher.RequestedUris);

            // Takes the first PNG under the test output directory and sends it base64-encoded
            // inside a data URL.
            var png = Convert.ToBase64String(File.ReadAllBytes(Directory.GetFiles(AppContext.BaseDirectory, "*.png", SearchOption.AllDirectories)[0]));
            // Counting completed downloads first lets Skip pick out the one this message adds.
            var before = Android.App.DownloadManager.CompletedDownloads.Count;
            Send(page, "download", "data:image/png;base64," + png);
            await AppFixture.Until(() => AppFixture.Alerts.Any(a => a.Title == "Success"));
            // The first alert asks under the title Download, with accept text No and cancel text
            // Yes; the Success alert follows it.
            Assert.Equal(("Download", "No", "Yes"), (AppFixture.Alerts[0].Title, AppFixture.Alerts[0].Accept, AppFixture.Alerts[0].Cancel));
            var saved = Android.App.DownloadManager.CompletedDownloads.Skip(before).Single();
            // The file must land in the public Downloads directory with exactly the sent bytes.
            Assert.Equal(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, Path.GetDirectoryName(saved.Path));
            Assert.Equal(Convert.FromBase64String(png), File.ReadAllBytes(saved.Path));

            // A close message pops the content page back to MainPage.
            Send(page, "close", "");
            await AppFixture.Until(() => Current is MainPage);
        }

        /// <summary>
        /// Runs once with a RemoteContentPage and once with a RemoteCouponContentPage, since both
        /// expose InvokeAction.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task InvokeAction_OpensLinksAndPages_IgnoresBadJson(bool coupons)
        {
            // Pops to root, builds a fresh page with a title, relative URL and, for coupons, a
            // flag, pushes it, and calls InvokeAction with the JSON. It returns the page so
            // callers can compare it with Current.
            async Task<Page> Invoke(string json)
            {
                await AppFixture.Navigation.PopToRootAsync(false);
                Page page = coupons ? New("RemoteCouponContentPage", "Coupons", "mcoupons.html?u=1", true) : New("RemoteContentPage", "Rules", "mcontent.html?a=rules_1&p=1");
                await AppFixture.Navigation.PushAsync(page, false);
                page.GetType().GetMethod("InvokeAction").Invoke(page, new object[] { json });
                return page;
            }

            // Malformed JSON must leave the pushed page current. An exception from InvokeAction
            // would surface here through reflection.
            Assert.Same(await Invoke("{not json"), Current);
            // Adding the flag ("False" or "True") to the URI gives each run its own link to look
            // for.
            await Invoke("{\"action\":\"link\",\"value\":\"https://example.com/" + coupons + "\"}");
            Assert.Contains("https://example.com/" + coupons, Xamarin.Essentials.Launcher.RequestedUris);
            await Invoke("{\"action\":\"page\",\"value\":\"history\"}");
            await AppFixture.Until(() => AppFixture.Alerts.Count == 1);
            Assert.Equal("Please sign in to view your account history.", AppFixture.Alerts[0].Message);

            await Resolver.Resolve<IUserService>().Authenticate("bob.diaz@example.com", "Lucky7777", false);
            // Once signed in, each target must replace the pushed page with the listed type,
            // keeping the stack at two pages.
            foreach (var (target, type) in new[] { ("faq", "RemoteContentPage"), ("rules", "RemoteContentPage"), ("feedback", "FeedbackPage"), ("history", "AccountHistoryPage") })
            {
                var page = await Invoke("{\"action\":\"page\",\"value\":\"" + target + "\"}");
                await AppFixture.Until(() => Current != page && AppFixture.Navigation.Navigation.NavigationStack.Count == 2);
                Assert.True(Is(Current, type));
                if (type == "RemoteContentPage")
                {
                    // A content target loads its alias with _1 appended, so faq requests a=faq_1&.
                    await AppFixture.Until(() => Web(Current).Url?.Contains($"a={target}_1&") == true);
                }
            }
        }
    }
}
