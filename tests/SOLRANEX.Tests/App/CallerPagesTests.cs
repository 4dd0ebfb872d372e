/*
 * Tests pages and services the app opens on request: the forgot-password modal, rich content
 * pages, the root page with its menu, the dropdown page, and two service calls. Each test builds
 * or pushes the page itself, drives it through commands, and waits with AppFixture.Until for the
 * asynchronous loads. Find and Tap here come from AppFixture, where Find returns the first match.
 * Modal pages are closed after each test and then Reset brings the app back to its signed-out main
 * screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLRANEX.App.Shared.Data;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Services;
using SOLRANEX.App.Shared.Services.Ixtavan;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Caching;
using SOLRANEX.Core.Services.Device;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.MVVM.Pages;
using SOLRANEX.Forms.Templates.ContentViews.RichTextViews;
using Xamarin.Forms;
using Xunit;
using static SOLRANEX.Tests.App.AppFixture;
using static SOLRANEX.Tests.App.MenuJobsTests;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// Pages and services a caller opens: forgot password, rich content, the root page, the dropdown page.
    /// </summary>
    [Collection("App")]
    public class CallerPagesTests : IAsyncLifetime
    {
        public Task InitializeAsync() => Reset();

        /// <summary>
        /// Reset pops only the navigation stack and popups, so any modal left by a failing
        /// ForgotPassword case is popped first.
        /// </summary>
        public async Task DisposeAsync()
        {
            while (AppFixture.Navigation.Navigation.ModalStack.Count > 0)
            {
                await AppFixture.Navigation.Navigation.PopModalAsync(false);
            }
            await Reset();
        }

        /// <summary>
        /// A label with formatted text has its span texts joined; otherwise its plain Text is used.
        /// </summary>
        private static IEnumerable<string> Texts(Element root) => StartTests.Tree(root).OfType<Label>()
            .Select(l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text);

        /// <summary>
        /// The cases cover a malformed address, an unknown one, a known one, and the known one in
        /// mixed case. The last case gets the lower-case address back, so the lookup ignores case.
        /// </summary>
        [Theory]
        [InlineData("ann.lee@", "Error", "Please enter a valid email.")]
        [InlineData("nobody@example.com", "Error", "We could not find an account for nobody@example.com.")]
        [InlineData("bob.diaz@example.com", "Success!", "A link to reset your password has been sent to bob.diaz@example.com.")]
        [InlineData("Bob.Diaz@Example.com", "Success!", "A link to reset your password has been sent to bob.diaz@example.com.")]
        public async Task ForgotPassword_AnswersTheEmailAndClosesOnSuccess(string email, string title, string message)
        {
            var page = new ForgotPasswordPage { BindingContext = new ForgotPasswordViewModel() };
            await AppFixture.Navigation.Navigation.PushModalAsync(page, false);
            Find<Entry>(page).Text = email;
            Tap(Find<ExButton>(page, b => b.CommandParameter as string == "Submit"));
            await AppFixture.Until(() => AppFixture.Alerts.Count == 1);
            Assert.Equal((title, message), (AppFixture.Alerts[0].Title, AppFixture.Alerts[0].Message));
            // On success the modal closes by itself; on an error it stays open. Contains differs
            // from the success flag exactly in those two cases.
            await AppFixture.Until(() => AppFixture.Navigation.Navigation.ModalStack.Contains(page) != (title == "Success!"));

            if (title != "Success!")
            {
                // The Back button is what closes the page after an error.
                Tap(Find<ExButton>(page, b => b.CommandParameter as string == "Back"));
                await AppFixture.Until(() => AppFixture.Navigation.Navigation.ModalStack.Count == 0);
            }
        }

        [Theory]
        [InlineData("rules_1", "Rules", "Players must be 18 or older.")]
        [InlineData("nothing", "A network error connection has occurred.", "Please try again.")]
        public async Task RichContentPage_RendersTheFetchedMarkup(string alias, string first, string second)
        {
            var page = new RichContentPage { BindingContext = new RichTextViewModel { Alias = alias } };
            await AppFixture.Navigation.PushAsync(page, false);
            var view = Find<RichTextView>(page);
            // The wait needs loading to have finished and the first expected text to be on a
            // label.
            await AppFixture.Until(() => !((RichTextViewModel)page.BindingContext).IsLoading && Texts(view).Any(t => t.StartsWith(first)));
            Assert.Contains(Texts(view), t => t.Contains(second));
            Assert.False(Find<LoadingView>(page).IsLoading);
        }

        [Fact]
        public async Task RootPage_ListsTheMenuAndRunsItsMenuCommand()
        {
            var main = Application.Current.MainPage;
            var root = new RootPage();
            try
            {
                // MainPage is swapped only for this test; the finally block puts it back, because
                // AppFixture.Navigation casts MainPage to NavigationPage.
                Application.Current.MainPage = root;
                // The main page in its detail appears, so it shows the sound images from the cache.
                var cache = Resolver.Resolve<ICachingService>();
                var sounds = StartTests.Tree(root.Detail).OfType<ExImage>().Select(i => (i.Source as FileImageSource)?.File).ToList();
                // The cache keys default to true, so a player with no stored setting sees the "on"
                // images.
                Assert.Contains(cache.Get("MusicToggle", true) ? "btn_music_on.png" : "btn_music_off.png", sounds);
                Assert.Contains(cache.Get("SfxToggle", true) ? "btn_sfx_on.png" : "btn_sfx_off.png", sounds);
                var list = Find<ExListView>(root.Master);
                Assert.Equal(new[] { "How To Play", "Rules", "Prize Table", "FAQ's", "Feedback", "Terms and Conditions" },
                    ((IEnumerable<MasterItem>)list.ItemsSource).Select(i => i.Text));

                root.IsPresented = true;
                // An item whose Data is "hide" closes the master pane instead of navigating.
                list.ItemTappedCommand.Execute(new MasterItem { Data = "hide", Target = "master" });
                await AppFixture.Until(() => !root.IsPresented);

                list.ItemTappedCommand.Execute(((IEnumerable<MasterItem>)list.ItemsSource).Single(i => i.Text == "Rules"));
                var detail = (NavigationPage)root.Detail;
                await AppFixture.Until(() => Is(detail.CurrentPage, "RemoteContentPage"));
                // Rules opens a web page for alias rules_1; Url stays null until the native view
                // loads, hence the null check.
                await AppFixture.Until(() => Web(detail.CurrentPage).Url?.EndsWith("mcontent.html?a=rules_1&p=1") == true);
            }
            finally
            {
                Application.Current.MainPage = main;
            }
        }

        [Fact]
        public async Task DropdownPage_ShowsAndHidesItsDropdown_AShadeTapHidesIt()
        {
            var dropdown = new Label { Text = "Dropdown" };
            var page = new DropdownPage { Content = new Label { Text = "Body" }, DropdownContent = dropdown };
            await AppFixture.Navigation.PushAsync(page, false);
            var height = Resolver.Resolve<IDeviceService>().Display.Height;
            Assert.True(height > 0);
            // The dropdown starts hidden: lifted by the full display height and disabled.
            Assert.Equal((-height, false), (dropdown.TranslationY, dropdown.IsEnabled));

            page.IsDropdownVisible = true;
            var shade = Find<BoxView>(page);
            // Showing animates the dropdown down to 0 and the shade up to half opacity.
            await AppFixture.Until(() => dropdown.TranslationY == 0 && shade.Opacity == 0.5);
            Assert.True(shade.IsVisible && dropdown.IsEnabled);

            ((TapGestureRecognizer)shade.GestureRecognizers.Single()).Command.Execute(null);
            // The shade tap clears IsDropdownVisible at once, while the slide back runs
            // asynchronously.
            Assert.False(page.IsDropdownVisible);
            await AppFixture.Until(() => dropdown.TranslationY == -height && !shade.IsVisible);
            Assert.False(dropdown.IsEnabled);
        }

        [Fact]
        public async Task RootPageViewModel_LoadAppsCommand_LoadsTheListOnce()
        {
            var command = AppFixture.Root.LoadAppsCommand;
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            // After one run the command can no longer execute, so the list loads only once.
            await AppFixture.Until(() => !command.CanExecute(null) && !AppFixture.Root.IsLoading);
        }

        [Theory]
        [InlineData("annlee", true, "A link to reset your password has been sent to ann.lee@example.com.")]
        [InlineData("nobody", false, "We could not find an account for nobody.")]
        public async Task IxtavanService_ResetPassword(string username, bool success, string message)
        {
            // ResetPassword takes a username; for a known one, the message gives the account's
            // email address.
            var result = await Resolver.Resolve<IIxtavanService>().ResetPassword(username);
            Assert.Equal((success, message), (result.Success, result.Messages.Single().Message));
        }

        [Theory]
        [InlineData("faq_1", "<h1>FAQ's</h1>")]
        [InlineData("nothing", "")]
        public async Task MIService_GetContent(string alias, string start)
        {
            var content = await Resolver.Resolve<IMIService>().GetContent(alias);
            Assert.StartsWith(start, content);
            // StartsWith with an empty prefix always holds, so the unknown alias is also checked
            // to return an empty string.
            Assert.True(start != "" || content == "");
        }
    }
}
