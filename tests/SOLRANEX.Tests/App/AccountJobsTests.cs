using System;
using System.Linq;
using System.Threading.Tasks;
using Portal;
using Rg.Plugins.Popup.Services;
using SOLRANEX.App.Shared.Data;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Tests.Portal;
using Xamarin.Forms;
using Xunit;
using static SOLRANEX.Tests.App.AppFixture;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// Login, code entry and logout, driven by the taps a player makes from the main screen.
    /// </summary>
    [Collection("App")]
    public class AccountJobsTests : IAsyncLifetime
    {
        private readonly AppFixture _App;

        public AccountJobsTests(AppFixture app)
        {
            _App = app;
        }

        private static IUserService Users => Resolver.Resolve<IUserService>();

        /// <summary>
        /// Runs a control's bound Command with its CommandParameter, as a tap does.
        /// </summary>
        private static T Find<T>(Page page, Func<T, bool> match) where T : Element =>
            StartTests.Tree(page).OfType<T>().Single(match);

        /// <summary>
        /// Picks the main-screen image whose MasterItem Data equals the given string; Find uses
        /// Single, so there must be exactly one such image.
        /// </summary>
        private static ExImage MainButton(string data) =>
            Find<ExImage>(AppFixture.Navigation.RootPage, i => (i.CommandParameter as MasterItem)?.Data as string == data);

        /// <summary>
        /// Signs in a player and opens EnterCodesPage through Play for Prizes.
        /// </summary>
        private static async Task<EnterCodesPage> OpenEnterCodes(string email, string password)
        {
            Assert.True((await Users.Authenticate(email, password, true)).Success);
            Tap(MainButton("play_for_prizes"));
            // Both background colours count as settled: white for an open account and light grey
            // for a locked one, as the locking test later relies on. Until also waits for
            // IsLoading to be false, so callers get a page whose state is final.
            await AppFixture.Until(() => Current.BindingContext is EnterCodeViewModel vm && !vm.IsLoading
                && (vm.BGColor == Color.White || vm.BGColor == Color.LightGray));
            return (EnterCodesPage)Current;
        }

        /// <summary>
        /// Submits one game number and code, then waits until the app has answered with a new
        /// alert. Tap asserts that the command can run, so the inputs must already be 3 digits and
        /// 10 characters.
        /// </summary>
        private static async Task Enter(EnterCodesPage page, string gameNumber, string code)
        {
            // The first bordered entry takes the game number and the second takes the code, in
            // tree order.
            var entries = StartTests.Tree(page).OfType<EntryWithBorder>().ToList();
            entries[0].Text = gameNumber;
            entries[1].Text = code;
            var vm = (EnterCodeViewModel)page.BindingContext;
            // The alert count is taken before the tap, so the wait can only succeed on an alert
            // raised by this submission.
            var count = AppFixture.Alerts.Count;
            Tap(Find<Button>(page, b => "Submit".Equals(b.CommandParameter)));
            // EntryCommand's executability must also agree with AccountIsUnlocked, so the wait
            // covers the locked case, where entry stays disabled.
            await AppFixture.Until(() => AppFixture.Alerts.Count > count && !vm.IsLoading && vm.EntryCommand.CanExecute(null) == vm.AccountIsUnlocked);
        }

        public Task InitializeAsync() => Reset();

        public Task DisposeAsync() => Reset();

        [Fact]
        public async Task PlayForPrizes_SignedOut_LogsInThenOpensEnterCodes()
        {
            // The player is signed out here (Reset), so Play for Prizes leads to LoginPage instead
            // of the code page.
            Tap(MainButton("play_for_prizes"));
            await AppFixture.Until(() => Current is LoginPage);
            var login = Current;
            // The password field is the only Entry on the login page without the email keyboard.
            var password = Find<Entry>(login, e => !e.Keyboard.Equals(Keyboard.Email));
            Find<Entry>(login, e => e.Keyboard.Equals(Keyboard.Email)).Text = "ann.lee@example.com";
            password.Text = "wrong";

            // SHOW is clicked through IButtonController rather than Tap. Two clicks must reveal
            // the password and then hide it again, with the label switching to HIDE in between.
            var show = Find<Button>(login, b => b.Text == "SHOW");
            ((IButtonController)show).SendClicked();
            Assert.False(password.IsPassword);
            Assert.Equal("HIDE", show.Text);
            ((IButtonController)show).SendClicked();
            Assert.True(password.IsPassword);

            var submit = Find<Button>(login, b => "Login".Equals(b.CommandParameter));
            Tap(submit);
            await AppFixture.Until(() => AppFixture.Alerts.Any(a => a.Message == "The email address or password you entered is incorrect."));
            Assert.False(Users.Authenticated);

            password.Text = "Wildtime1!";
            // The failed attempt may still be running; Tap asserts CanExecute, so the test waits
            // for the command to be runnable again.
            await AppFixture.Until(() => submit.Command.CanExecute(submit.CommandParameter));
            Tap(submit);
            await AppFixture.Until(() => Current is EnterCodesPage);
            // After a successful login, LoginPage is taken off the stack rather than left behind
            // the code page.
            Assert.DoesNotContain(AppFixture.Navigation.Navigation.NavigationStack, p => p is LoginPage);
            Assert.Equal("Hello Ann!", AppFixture.Root.Name);
            // The six menu items shown to everyone come first; signing in adds exactly Account
            // History and Logout after them.
            Assert.Equal(new[] { "Account History", "Logout" }, AppFixture.Root.MenuItems.Skip(6).Select(i => i.Text));
        }

        [Fact]
        public async Task EnterCodes_ValidAndInvalidEntries()
        {
            var page = await OpenEnterCodes("bob.diaz@example.com", "Lucky7777");
            var vm = (EnterCodeViewModel)page.BindingContext;
            var before = vm.PrizeGamesLeft;
            Assert.True(vm.AccountIsUnlocked);
            // Play Now shows only when the player has prize games left.
            Assert.Equal(before > 0, vm.PlayNowVisible);
            var submit = Find<Button>(page, b => "Submit".Equals(b.CommandParameter));
            // The entries start empty, so Submit is disabled.
            Assert.False(submit.IsEnabled);

            // A bad code under an eligible number marks the code; a bad number marks the number.
            await Enter(page, "343", "0000000012");
            // Game 343 is an eligible number here, so a bad code flags the code border. With 999,
            // a valid portal code flags the game-number border instead.
            Assert.Equal("Invalid Code", AppFixture.Alerts.Last().Title);
            Assert.True(vm.BorderError && !vm.BorderGameError);
            await Enter(page, "999", PortalFixture.Code(1));
            Assert.True(vm.BorderGameError && !vm.BorderError);
            // Two bad entries do not lock the account; the next test shows that a third one does.
            Assert.True(vm.AccountIsUnlocked);

            // Submit waits for a 3-digit number and a 10-character code.
            var entries = StartTests.Tree(page).OfType<EntryWithBorder>().ToList();
            var code = PortalFixture.Code(2);
            // The code is set before the number, so each check below changes only one field: 2
            // digits with a full code is disabled, 3 digits is enabled, and a 9-character code is
            // disabled again.
            entries[1].Text = code;
            entries[0].Text = "34";
            Assert.False(submit.IsEnabled);
            entries[0].Text = "343";
            Assert.True(submit.IsEnabled);
            entries[1].Text = code.Substring(0, 9);
            Assert.False(submit.IsEnabled);

            await Enter(page, "343", code);
            Assert.Equal("Success!", AppFixture.Alerts.Last().Title);
            Assert.Equal(before + 1, vm.PrizeGamesLeft);
            // The singular form is used when the new total is 1. For example, before = 0 gives "1
            // Game Available" and before = 2 gives "3 Games Available".
            Assert.Equal($"{before + 1} {(before == 0 ? "Game" : "Games")} Available", vm.PrizeGamesLeftText);
            Assert.True(vm.PlayNowVisible);
            // A successful entry clears both fields and the code error mark.
            Assert.True(string.IsNullOrEmpty(entries[0].Text) && string.IsNullOrEmpty(entries[1].Text) && !vm.BorderError);

            // Only URIs requested after this point are checked, because earlier tests may have
            // opened others.
            var opened = Xamarin.Essentials.Launcher.RequestedUris.Count;
            Tap(Find<Hyperlink>(page, h => "EligibleGame".Equals(h.CommandParameter)));
            Assert.Equal(_App.BaseUrl + "wildtime#eligible", Xamarin.Essentials.Launcher.RequestedUris.Skip(opened).Single());
        }

        [Fact]
        public async Task EnterCodes_ThirdInvalidEntryLocksTheAccount()
        {
            var page = await OpenEnterCodes("cara.ng@example.com", "Bonus2026");
            // Three different bad codes on one account; the third answer is the lock.
            await Enter(page, "343", "0000000012");
            await Enter(page, "343", "0000000013");
            await Enter(page, "343", "0000000014");
            var vm = (EnterCodeViewModel)page.BindingContext;
            Assert.Equal("Locked Account", AppFixture.Alerts.Last().Title);
            var entries = StartTests.Tree(page).OfType<EntryWithBorder>().ToList();
            // Locking disables, greys and empties both entries.
            Assert.All(entries, e => Assert.True(!e.IsEnabled && e.BackgroundColor == Color.LightGray && string.IsNullOrEmpty(e.Text)));
            Assert.False(Find<Button>(page, b => "Submit".Equals(b.CommandParameter)).IsEnabled);

            // The portal's throttle keeps the entries locked when the page opens again.
            await AppFixture.Navigation.PopToRootAsync(false);
            Tap(MainButton("play_for_prizes"));
            // Reopening the page must show it locked again. The lock comes from the portal, not
            // from this page's view model.
            await AppFixture.Until(() => Current.BindingContext is EnterCodeViewModel again && again.BGColor == Color.LightGray);
            Assert.False(((EnterCodeViewModel)Current.BindingContext).AccountIsUnlocked);
        }

        [Fact]
        public async Task Logout_FromTheMainMenuAndFromMenuPage()
        {
            // Runs the same logout checks twice, first through the root menu command and then
            // through MenuPage's Logout button.
            foreach (var fromMenuPage in new[] { false, true })
            {
                Assert.True((await Users.Authenticate("ann.lee@example.com", "Wildtime1!", true)).Success);
                // The token is kept so the portal can be asked afterwards whether it still maps it
                // to a player.
                var token = AApiService.AuthToken;
                if (fromMenuPage)
                {
                    Tap(MainButton("show"));
                    var menu = (MenuPage)Current;
                    var logout = Find<Button>(menu, b => b.Text == "Logout");
                    // Logout is visible only while signed in; after the tap, it and Account
                    // History are both hidden.
                    Assert.True(logout.IsVisible);
                    Tap(logout);
                    await AppFixture.Until(() => AppFixture.Alerts.Count > 0);
                    Assert.False(logout.IsVisible || Find<Button>(menu, b => b.Text == "Account History").IsVisible);
                }
                else
                {
                    AppFixture.Root.MenuCommand.Execute(AppFixture.Root.MenuItems.Single(i => i.Text == "Logout"));
                }
                // Either way the player ends on the login page, the menu page gone.
                await AppFixture.Until(() => AppFixture.Alerts.Count > 0 && Current is LoginPage);
                Assert.DoesNotContain(AppFixture.Navigation.Navigation.NavigationStack, p => p is MenuPage);
                // Single also proves that logout raised exactly one alert.
                Assert.Equal("You have been logged out.", AppFixture.Alerts.Single().Message);
                Assert.Null(PortalServer.State(_App.Portal).PlayerOf(token));
                Assert.False(Users.Authenticated);
                Assert.True(string.IsNullOrEmpty(AppFixture.Root.Name));
                Assert.DoesNotContain(AppFixture.Root.MenuItems, i => i.Text == "Account History" || i.Text == "Logout");
                // Each pass must end signed out with no alerts, so the second pass's Single and
                // Count checks start from zero.
                await Reset();
            }
        }
    }
}
