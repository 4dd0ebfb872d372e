/*
 * Drives the app's Feedback and Account History pages inside the shared "App" collection fixture,
 * which calls Reset before and after every test. Pages are reached through the Menu helper from
 * MenuJobsTests, and controls are found and tapped with the fixture's Find, Tap and Current
 * helpers. The feedback tests fill the entries by placeholder and the editor, then read the single
 * alert the app raises. The history test empties one portal player's game records to show the
 * empty notice. It then submits two prize codes through the games service and checks the rows, the
 * coupon popup and the remote coupon page. The player's original records go back in a finally
 * block, so later tests see the same portal data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Portal;
using Rg.Plugins.Popup.Services;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.App.Shared.Views.CellTemplates;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Game;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Tests.Portal;
using Xamarin.Forms;
using Xunit;
using static SOLRANEX.Tests.App.AppFixture;
using static SOLRANEX.Tests.App.MenuJobsTests;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// Feedback and Account History, opened from the menu.
    /// </summary>
    [Collection("App")]
    public class FeedbackHistoryTests : IAsyncLifetime
    {
        /// <summary>
        /// Gives the history test the portal server whose state it edits and the base URL the
        /// coupon page must load.
        /// </summary>
        private readonly AppFixture _Fixture;

        public FeedbackHistoryTests(AppFixture fixture)
        {
            _Fixture = fixture;
        }

        /// <summary>
        /// Resetting both before and after a test keeps whatever one test leaves behind from
        /// reaching the next, since every class in the collection shares one fixture.
        /// </summary>
        public Task InitializeAsync() => Reset();

        public Task DisposeAsync() => Reset();

        /// <summary>
        /// A null placeholder picks the page's Editor, which is the inquiry box; any other text
        /// picks the Entry whose Placeholder equals it. Both come back as InputView, so callers set
        /// or read Text and IsEnabled the same way.
        /// </summary>
        private static InputView Field(string placeholder) =>
            placeholder == null ? Find<Editor>(Current) : Find<Entry>(Current, e => e.Placeholder == placeholder);

        /// <summary>
        /// Each failing row spoils one field (empty name, email with no domain, empty email,
        /// whitespace-only subject, empty inquiry) and expects that field's message. The last row
        /// is valid and expects the thank-you text. A subject of one space is expected to count as
        /// missing.
        /// </summary>
        [Theory]
        [InlineData("", "ann.lee@example.com", "Hi", "Text", "The Name field is required.")]
        [InlineData("Ann", "ann.lee@", "Hi", "Text", "A valid email is required.")]
        [InlineData("Ann", "", "Hi", "Text", "A valid email is required.")]
        [InlineData("Ann", "ann.lee@example.com", " ", "Text", "The Subject field is required.")]
        [InlineData("Ann", "ann.lee@example.com", "Hi", "", "The Inquiry field is required.")]
        [InlineData("Ann", "ann.lee@example.com", "Hi", "Text", "Thank you for your feedback.")]
        public async Task Feedback_SignedOut_ChecksTheFormAndSendsIt(string name, string email, string subject, string message, string alert)
        {
            await Menu("Feedback");
            Assert.True(Is(Current, "FeedbackPage"));
            Field("Name").Text = name;
            Field("Email Address").Text = email;
            Field("Subject").Text = subject;
            Field(null).Text = message;
            Tap(Find<ExButton>(Current, b => b.Text == " Send Feedback "));
            // Until polls its condition. One tap yields one alert, holding either the first
            // validation error or the success text.
            await AppFixture.Until(() => AppFixture.Alerts.Count == 1);
            Assert.Equal(alert, AppFixture.Alerts[0].Message);
            // The Success title marks a sent form, and the next assertion ties it to the thank-you
            // message, so a validation alert must not carry that title.
            var sent = AppFixture.Alerts[0].Title == "Success";
            Assert.Equal(alert == "Thank you for your feedback.", sent);
            // After a send, name and email are expected to stay while subject and inquiry are
            // cleared. After a rejection, all four fields keep what was typed. For example, the
            // email with no domain is still in its field.
            Assert.Equal(sent ? new[] { name, email, "", "" } : new[] { name, email, subject, message },
                new[] { "Name", "Email Address", "Subject", null }.Select(f => Field(f).Text));
        }

        [Fact]
        public async Task Feedback_SignedIn_TakesNameAndEmailFromTheProfileAndLocksThem()
        {
            // Signs in and pops back to the main page, so Menu starts from a screen that has the
            // menu button.
            await Resolver.Resolve<IUserService>().Authenticate("ann.lee@example.com", "Wildtime1!", false);
            await AppFixture.Navigation.PopToRootAsync(false);
            await Menu("Feedback");
            // Name and email must come from the signed-in profile and be locked. Tuples check the
            // text and the enabled state in one assertion, while Subject stays editable.
            Assert.Equal(("Ann Lee", false), (Field("Name").Text, Field("Name").IsEnabled));
            Assert.Equal(("ann.lee@example.com", false), (Field("Email Address").Text, Field("Email Address").IsEnabled));
            Assert.True(Field("Subject").IsEnabled);
        }

        /// <summary>
        /// The notice above the header: the page's second row holds it.
        /// </summary>
        private static Label Notice(Page page) => (Label)((StackLayout)((StackLayout)((ContentPage)page).Content).Children[1]).Children[0];

        [Fact]
        public async Task AccountHistory_ListsThePlayedGames_ViewCoupons_AndACouponPopup()
        {
            // Player 3's game list is swapped for an empty one so the page shows its empty state.
            // The original list is restored in finally, because the portal state outlives this
            // test.
            var player = PortalServer.State(_Fixture.Portal).Players.Single(p => p.Id == 3);
            var games = player.Games;
            player.Games = new List<GameRecord>();
            try
            {
                await Resolver.Resolve<IUserService>().Authenticate("cara.ng@example.com", "Bonus2026", false);
                await AppFixture.Navigation.PopToRootAsync(false);
                await Menu("Account History");
                var page = Current;
                var list = Find<ExListView>(page);
                var notice = Notice(page);
                // The notice appears only once loading ends, so the test waits for it rather than
                // checking at once.
                await AppFixture.Until(() => notice.IsVisible);
                Assert.Equal("You have no game history yet. Enter a code to earn bonus plays.", notice.Text);
                Assert.Empty((IEnumerable<GameHistoryItem>)list.ItemsSource);

                var service = Resolver.Resolve<IGamesService>();
                // Submits codes for prizes 2 and 3. Each game is then updated with the same
                // plugin, game id, skipped and end values the game page reports, so it counts as
                // played history.
                foreach (var prize in new[] { 2, 3 })
                {
                    var entry = await service.SubmitEntry("wildtime", "343", "", "", "", PortalFixture.Code(prize));
                    await service.UpdateGame("343", entry.Data.Game.Id, false, true);
                }
                // Popping and reopening builds a new history page, which loads the two new
                // records.
                await AppFixture.Navigation.PopToRootAsync(false);
                await Menu("Account History");
                page = Current;
                list = Find<ExListView>(page);
                await AppFixture.Until(() => ((IEnumerable<GameHistoryItem>)list.ItemsSource).Count() == 2);
                Assert.False(Notice(page).IsVisible);
                Assert.NotNull(Find<HistoryHeaderTemplate>(page));
                var items = ((IEnumerable<GameHistoryItem>)list.ItemsSource).ToList();
                // Ordering by length and reversing puts the longer result first, so the check
                // ignores list order. "Coupon: $2 off" has 14 characters and comes before "$5",
                // which has 2.
                Assert.Equal(new[] { "Coupon: $2 off", "$5" }, items.Select(i => i.Result).OrderBy(r => r.Length).Reverse());

                // A row as the list makes it: the coupon link shows only on the row with a coupon.
                var row = (ViewCell)list.ItemTemplate.CreateContent();
                // A row built from the list's own template is bound to the coupon item; the coupon
                // link should be its only visible Hyperlink.
                row.BindingContext = items.Single(i => i.Coupon != null);
                Tap(Find<Hyperlink>(row.View, h => h.IsVisible));
                await AppFixture.Until(() => PopupNavigation.Instance.PopupStack.Count == 1);
                var coupon = PopupNavigation.Instance.PopupStack[0];
                // The popup splits the portal's coupon code on '-'. The first part must appear
                // among its labels, and the second part has its own label.
                var code = player.Games.Single(g => g.Coupon != null).Coupon;
                var texts = StartTests.Tree(coupon).OfType<Label>().Select(l => l.Text).ToList();
                Assert.Contains("Coupon: $2 off", texts);
                var code2 = Find<Label>(coupon, l => l.Text == code.Split('-')[1]);
                Assert.Contains(code.Split('-')[0], texts);
                var underline = Find<BoxView>(coupon);
                // The underline BoxView must sit in the second part's grid column, on row 1.
                Assert.Equal((Grid.GetColumn(code2), 1), (Grid.GetColumn(underline), Grid.GetRow(underline)));
                // Tapping the popup's TopBar closes it; the test waits until the popup stack is
                // empty.
                Tap(Find<TopBar>(coupon));
                await AppFixture.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);

                // View Coupons must open the coupon page at mcoupons.html with u=3, the player's
                // id, and its HTML must contain the coupon code.
                Tap(Find<Hyperlink>(page, h => h.Text == "View Coupons"));
                await AppFixture.Until(() => Is(Current, "RemoteCouponContentPage"));
                var web = Web(Current);
                await AppFixture.Until(() => !((RemoteContentViewModel)Current.BindingContext).IsLoading);
                Assert.Equal(_Fixture.BaseUrl + "mcoupons.html?u=3", web.Url);
                Assert.Contains(code, web.Html);
                Tap(Find<TopBar>(Current));
                // The coupon page's TopBar returns to the same history page instance.
                await AppFixture.Until(() => Current == page);
            }
            finally
            {
                // Restores the player's original records even when an assertion above fails.
                player.Games = games;
            }
        }
    }
}
