/*
 * Plays games through the app the way a player's taps would. _Tap runs control commands, _Report
 * pushes page reports into the game web view's bridge, and checks read the scripts the page ran,
 * the cache, the sound service, the launcher and the navigation stack. _SignInAndOpenPrizeGame
 * signs in, enters prize codes, and goes from the main screen through the code entry page into
 * GamePage. The tests cover the report cycle of a prize game, a fun game and its back button, a
 * game page that fails to load, running out of unplayed games, the music and effects buttons
 * across pause and resume, and the banner and buy-online ads. Cached settings and BaseUrl that a
 * test changes are restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Caching;
using SOLRANEX.Core.Services.Game;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms.Android.Controls;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Services.Sound;
using SOLRANEX.Tests.Portal;
using Launcher = Xamarin.Essentials.Launcher;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static SOLRANEX.Tests.App.StartTests;
using static SOLRANEX.Tests.App.AppFixture;
using AndroidWebView = Android.Webkit.WebView;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// Issue 5 jobs 3-5: playing games, the sound buttons and the ads, driven by a player's taps.
    /// </summary>
    [Collection("App")]
    public class PlayJobsTests : IAsyncLifetime
    {
        /// <summary>
        /// Gives the tests the portal base URL and the activity whose pause and resume they
        /// perform.
        /// </summary>
        private readonly AppFixture _Fixture;

        public PlayJobsTests(AppFixture fixture)
        {
            _Fixture = fixture;
        }

        /// <summary>
        /// Resets before and after, so sign-in, pages and alerts don't carry over within the shared
        /// collection.
        /// </summary>
        public Task InitializeAsync() => AppFixture.Reset();

        public Task DisposeAsync() => AppFixture.Reset();

        /// <summary>
        /// Runs a control's command with its parameter, as a tap does.
        /// </summary>
        private static async Task _Tap(Element control)
        {
            // Only ExImage and Button supply a command here; any other control throws with its
            // type name.
            var (command, parameter) = control switch
            {
                ExImage i => (i.Command, i.CommandParameter),
                Button b => (b.Command, b.CommandParameter),
                _ => throw new ArgumentException(control.GetType().Name)
            };
            // Waits until the command may run and the control is enabled, then calls Execute
            // directly, the way a tap would, without going through the renderer.
            await AppFixture.Until(() => command.CanExecute(parameter) && ((VisualElement)control).IsEnabled);
            command.Execute(parameter);
        }

        /// <summary>
        /// Picks the first main-screen image whose MasterItem Data equals the string, such as
        /// "try_it". An item whose Data isn't a string gives null and never matches.
        /// </summary>
        private static Task _TapMain(string data) =>
            _Tap(Tree(AppFixture.Navigation.RootPage).OfType<ExImage>().First(i => (i.CommandParameter as SOLRANEX.App.Shared.Data.MasterItem)?.Data as string == data));

        /// <summary>
        /// Plays the page's part: the page's bridge receives a report.
        /// </summary>
        private static void _Report(AndroidWebView web, string json) =>
            ((ExWebViewBridge)web.JavascriptInterfaces[ExWebViewRenderer.BridgeName]).Receive(json);

        /// <summary>
        /// Builds the game URL the page should load: BaseUrl, game 343, and the cached music and
        /// effects toggles, each on when unset. Music on and effects off give
        /// ...&amp;music=1&amp;sound=0.
        /// </summary>
        private string _GameUrl()
        {
            var cache = Resolver.Resolve<ICachingService>();
            return $"{_Fixture.BaseUrl}mgame.html?g=343&music={(cache.Get("MusicToggle", true) ? 1 : 0)}&sound={(cache.Get("SfxToggle", true) ? 1 : 0)}";
        }

        private static async Task<GamePage> _SignInAndOpenPrizeGame(string email, string password, int codes)
        {
            // Sign-in must succeed before codes can be entered for the player.
            Assert.True((await Resolver.Resolve<IUserService>().Authenticate(email, password, false)).Success);
            var games = Resolver.Resolve<IGamesService>();
            // Each accepted code for prize 2 adds one unplayed game for the player.
            for (var i = 0; i < codes; i++)
            {
                Assert.True((await games.SubmitEntry("wildtime", "343", null, null, null, PortalFixture.Code(2))).Success);
            }
            await _TapMain("play_for_prizes");
            // The code entry page must show its Play Now button before the test taps the Button
            // whose parameter is "Play".
            await AppFixture.Until(() => Current is EnterCodesPage && ((EnterCodeViewModel)Current.BindingContext).PlayNowVisible);
            await _Tap(Tree(Current).OfType<Button>().First(b => "Play".Equals(b.CommandParameter)));
            // Returns only once GamePage has a current game, so callers can read its id.
            await AppFixture.Until(() => Current is GamePage && ((GameViewModel)Current.BindingContext).Current != null);
            return (GamePage)Current;
        }

        [Fact]
        public async Task PlayNow_StartsThePrizeGameAndRunsThePageReports()
        {
            var page = await _SignInAndOpenPrizeGame("bob.diaz@example.com", "Lucky7777", 2);
            var vm = (GameViewModel)page.BindingContext;
            var web = AppFixture.Web(page);
            var first = vm.Current;
            var cache = Resolver.Resolve<ICachingService>();
            // The page must load the URL for the current toggles, and a prize game isn't a fun
            // game.
            await AppFixture.Until(() => web.Url == _GameUrl());
            Assert.False(first.Fun);

            // Engine ready makes the page run game.start with the current game's JSON.
            _Report(web, "{\"action\":\"onGameEngineReady\"}");
            await AppFixture.Until(() => web.Scripts.Contains($"SolranexInterface.game.start({first.ToJson()});"));
            var loading = Tree(page).OfType<GameLoadingView>().Single();
            // UI ready hides the loading view.
            _Report(web, "{\"action\":\"onGameUIReady\"}");
            await AppFixture.Until(() => !loading.IsVisible);

            // The game ends: update reaches the portal, next starts the other unplayed game.
            _Report(web, $"{{\"action\":\"send\",\"data\":{{\"name\":\"game\",\"func\":\"update\",\"info\":{{\"plugin\":\"343\",\"gid\":{first.Id},\"skipped\":false,\"end\":true}}}}}}");
            // The update carries end true for the first game. With two codes entered, one unplayed
            // game is left once the update reaches the portal.
            await AppFixture.Until(() => Resolver.Resolve<IGamesService>().Unplayed("wildtime").Result.Data.Count == 1);
            // Next must load the other unplayed game and start it in the same page.
            _Report(web, "{\"action\":\"send\",\"data\":{\"name\":\"game\",\"func\":\"next\",\"info\":{}}}");
            await AppFixture.Until(() => vm.Current != null && vm.Current.Id != first.Id);
            await AppFixture.Until(() => web.Scripts.Contains($"SolranexInterface.game.start({vm.Current.ToJson()});"));

            // The page's message and its second button.
            _Report(web, "{\"action\":\"showMessage\",\"data\":{\"title\":\"Done\",\"message\":\"<b>Play again?</b>\",\"buttonLabels\":[\"Yes\",\"No\"]}}");
            // showMessage opens a ShowMessagePage popup. The HTML message appears as the plain
            // text "Play again?".
            await AppFixture.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() ?.GetType().Name == "ShowMessagePage");
            var popup = PopupNavigation.Instance.PopupStack.Last();
            Assert.Contains(Tree(popup).OfType<Label>(), l => l.Text == "Play again?");
            // No is the second entry of buttonLabels, so it must run menuButtonPressed(1) and
            // close the popup.
            await _Tap(Tree(popup).OfType<Button>().Single(b => b.Text == "No"));
            await AppFixture.Until(() => web.Scripts.Contains("menuButtonPressed(1)") && PopupNavigation.Instance.PopupStack.Count == 0);

            // The page's settings are stored.
            var music = cache.Get("MusicToggle", true);
            try
            {
                // Settings arrive as "0" or "1" strings. Sending the opposite of the cached music
                // value flips it, and effects "0" turns effects off.
                _Report(web, $"{{\"action\":\"updateSettings\",\"data\":{{\"music\":\"{(music ? 0 : 1)}\",\"effects\":\"0\"}}}}");
                // The current value is the fallback, so the check passes only if the flipped value
                // was stored. Playback follows the new music setting.
                Assert.Equal(!music, cache.Get("MusicToggle", music));
                Assert.False(cache.Get("SfxToggle", true));
                Assert.Equal(!music, Resolver.Resolve<ISoundService>().IsPlaying);
            }
            finally
            {
                // Restores both toggles and reruns ToggleBackgroundMusic, so playback matches the
                // restored music setting.
                cache.Set("MusicToggle", music);
                cache.Set("SfxToggle", true);
                SOLRANEX.App.Shared.App.Instance.ToggleBackgroundMusic();
            }

            // The page asks for a fun game while the prize game is loaded.
            _Report(web, "{\"action\":\"send\",\"data\":{\"name\":\"game\",\"func\":\"fun\",\"info\":{}}}");
            // A fun request swaps the loaded prize game for a fun game and starts it in the same
            // page.
            await AppFixture.Until(() => vm.Current != null && vm.Current.Fun && web.Scripts.Contains($"SolranexInterface.game.start({vm.Current.ToJson()});"));

            // Exit and ticket entry swaps the game for the code entry page.
            _Report(web, "{\"action\":\"onExitAndTicketEntry\"}");
            // Exit and ticket entry must open the code entry page, leave no GamePage on the stack,
            // and raise no alert.
            await AppFixture.Until(() => Current is EnterCodesPage);
            Assert.DoesNotContain(AppFixture.Navigation.Navigation.NavigationStack, p => p is GamePage);
            Assert.Empty(AppFixture.Alerts);
        }

        /// <summary>
        /// Reads the App's private OnSleepEvent delegate by reflection and counts its subscribers;
        /// a null delegate counts as zero.
        /// </summary>
        private static int _SleepHandlers() =>
            ((Delegate)typeof(SOLRANEX.App.Shared.App).GetField("OnSleepEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(SOLRANEX.App.Shared.App.Instance))?.GetInvocationList().Length ?? 0;

        [Fact]
        public async Task TryIt_PlaysAFunGameAndTheBackButtonLeavesIt()
        {
            // A player who never touched the sound buttons: the page opens once, with both on.
            var cache = (SOLRANEX.Forms.Services.Caching.ACachingService)Resolver.Resolve<ICachingService>();
            // Removing both keys makes the URL fall back to both toggles on.
            cache.Remove("MusicToggle");
            cache.Remove("SfxToggle");
            // Records the sleep subscribers before the game page exists, so the test can tell
            // whether the page leaves its own subscription behind.
            var handlers = _SleepHandlers();
            await _TapMain("try_it");
            await AppFixture.Until(() => Current is GamePage && ((GameViewModel)Current.BindingContext).Current != null);
            var page = (GamePage)Current;
            var vm = (GameViewModel)page.BindingContext;
            var web = AppFixture.Web(page);
            Assert.True(vm.Current.Fun);
            await AppFixture.Until(() => web.Url == _GameUrl());
            Assert.EndsWith("&music=1&sound=1", web.Url);
            // The web view has no history, so the page was loaded once.
            Assert.False(web.CanGoBack());
            _Report(web, "{\"action\":\"onGameEngineReady\"}");
            _Report(web, "{\"action\":\"onGameUIReady\"}");
            await AppFixture.Until(() => !vm.IsLoading && web.Scripts.Contains($"SolranexInterface.game.start({vm.Current.ToJson()});"));

            // Back asks the game to go back; the game answers that it exits.
            AppFixture.Navigation.SendBackButtonPressed();
            // Back is passed to the game as game.back() instead of popping the page.
            await AppFixture.Until(() => web.Scripts.Contains("SolranexInterface.game.back();"));
            // The game answering onGameExit takes the app back to MainPage without alerts, and the
            // sleep subscriber count must return to the earlier value.
            _Report(web, "{\"action\":\"onGameExit\"}");
            await AppFixture.Until(() => Current is MainPage);
            Assert.Empty(AppFixture.Alerts);
            // The page that was left no longer follows the app's sleep and resume.
            Assert.Equal(handlers, _SleepHandlers());
        }

        [Fact]
        public async Task TryIt_WhenTheGamePageFailsToLoad_LeavesTheGame()
        {
            var settings = Resolver.Resolve<SOLRANEX.Core.Services.Application.IApplicationService>();
            // Points the app at a loopback address where the game page can't load.
            settings.SetValue("BaseUrl", "http://127.0.0.1:1/");
            var pushed = new List<Page>();
            // Records pushed pages because the GamePage may be popped before Current is ever
            // checked.
            EventHandler<NavigationEventArgs> onPushed = (sender, e) => pushed.Add(e.Page);
            AppFixture.Navigation.Pushed += onPushed;
            try
            {
                await _TapMain("try_it");
                // The GamePage must have been pushed, and the app must be back on MainPage.
                await AppFixture.Until(() => pushed.Any(p => p is GamePage) && Current is MainPage);
            }
            finally
            {
                // Detaches the handler and restores BaseUrl even when the wait fails.
                AppFixture.Navigation.Pushed -= onPushed;
                settings.SetValue("BaseUrl", _Fixture.BaseUrl);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task Next_WithNoUnplayedGameLeft_OffersAFunGame(bool answer)
        {
            // With a single code, ending that game leaves no unplayed game.
            var page = await _SignInAndOpenPrizeGame("cara.ng@example.com", "Bonus2026", 1);
            var vm = (GameViewModel)page.BindingContext;
            var web = AppFixture.Web(page);
            _Report(web, "{\"action\":\"onGameEngineReady\"}");
            _Report(web, $"{{\"action\":\"send\",\"data\":{{\"name\":\"game\",\"func\":\"update\",\"info\":{{\"plugin\":\"343\",\"gid\":{vm.Current.Id},\"skipped\":false,\"end\":true}}}}}}");
            await AppFixture.Until(() => Resolver.Resolve<IGamesService>().Unplayed("wildtime").Result.Data.Count == 0);

            // Sets the answer the activity gives to the next confirmation alert.
            FormsAppCompatActivity.AlertAnswer = answer;
            _Report(web, "{\"action\":\"send\",\"data\":{\"name\":\"game\",\"func\":\"next\",\"info\":{}}}");
            // Next with nothing unplayed must ask, under the title New Game, whether to play a fun
            // game.
            await AppFixture.Until(() => AppFixture.Alerts.Any(a => a.Title == "New Game"));
            if (answer)
            {
                // Yes starts a fun game in the same page.
                await AppFixture.Until(() => vm.Current != null && vm.Current.Fun && web.Scripts.Contains($"SolranexInterface.game.start({vm.Current.ToJson()});"));
                Assert.Same(page, Current);
            }
            else
            {
                // Left behind, the game page must not fetch again when the app resumes.
                await AppFixture.Until(() => Current is MainPage);
                // After No the app is back on MainPage. Signing out and then pausing and resuming
                // must not add a second alert to the New Game one.
                await Resolver.Resolve<IUserService>().UnAuthenticate(false);
                _Fixture.Activity.PerformPause();
                _Fixture.Activity.PerformResume();
                Assert.Single(AppFixture.Alerts);
            }
        }

        [Fact]
        public async Task SoundButtons_FlipPersistAndPlayAndFollowPauseAndResume()
        {
            var root = AppFixture.Navigation.RootPage;
            var cache = Resolver.Resolve<ICachingService>();
            var sound = Resolver.Resolve<ISoundService>();
            var music = cache.Get("MusicToggle", true);
            var sfx = cache.Get("SfxToggle", true);
            // At start, playback must match the cached music setting.
            Assert.Equal(music, sound.IsPlaying);
            // Two taps flip music and flip it back, so it ends as it began. Starting with music
            // on, the first pass expects off and the second pass expects on.
            foreach (var on in new[] { !music, music })
            {
                await _Tap(Tree(root).OfType<ExImage>().Single(i => "Music".Equals(i.CommandParameter)));
                Assert.Equal(on ? "btn_music_on.png" : "btn_music_off.png", AppFixture.Root.MusicImageSource);
                // The opposite fallback makes the check pass only if the tapped value was stored.
                Assert.Equal(on, cache.Get("MusicToggle", !on));
                Assert.Equal(on, sound.IsPlaying);
                // With music on, the current file must be background_music.mp3.
                Assert.Equal(on ? "background_music.mp3" : sound.CurrentFile?.Filename, sound.CurrentFile?.Filename);

                // Pause must stop playback, and resume must bring it back only when music is on.
                _Fixture.Activity.PerformPause();
                Assert.False(sound.IsPlaying);
                _Fixture.Activity.PerformResume();
                Assert.Equal(on, sound.IsPlaying);
            }
            // Effects flip and flip back the same way, checked through the button image and the
            // cache.
            foreach (var on in new[] { !sfx, sfx })
            {
                await _Tap(Tree(root).OfType<ExImage>().Single(i => "Sfx".Equals(i.CommandParameter)));
                Assert.Equal(on ? "btn_sfx_on.png" : "btn_sfx_off.png", AppFixture.Root.SfxImageSource);
                Assert.Equal(on, cache.Get("SfxToggle", !on));
            }
            // The buttons must keep the player on the main page with no alert.
            Assert.Same(root, Current);
            Assert.Empty(AppFixture.Alerts);
        }

        [Fact]
        public async Task Ads_OpenTheirUrlsAndTrackTheTap()
        {
            // Both ads load from the portal, so the test waits until the banner and the buy-online
            // ad are present.
            await AppFixture.Until(() => AppFixture.Root.AdInfo != null && AppFixture.Root.BuyAdInfo != null);
            var banner = AppFixture.Root.AdInfo;
            var ad = Tree(AppFixture.Navigation.RootPage).OfType<ImageAd>().Single();
            Assert.Same(banner, ad.Source);
            await _Tap(Tree(ad).OfType<ExImage>().Single());
            // Tapping the banner must open its Url and track a Banner Ad Click event carrying the
            // ad's name.
            Assert.Equal(banner.Url, Launcher.RequestedUris.Last());
            Assert.Contains(Microsoft.AppCenter.Analytics.Analytics.TrackedEvents, e => e.Key == "Banner Ad Click" && e.Value["Ad Name"] == banner.Name);

            await _TapMain("buy_online");
            // The buy-online page's ad loads its source later, so the test waits until it is set.
            await AppFixture.Until(() => Current.GetType().Name == "BuyOnlinePage" && Tree(Current).OfType<ImageAd>().Single().Source != null);
            var general = Tree(Current).OfType<ImageAd>().Single();
            Assert.Equal(AppFixture.Root.BuyAdInfo.Name, general.Source.Name);
            await _Tap(Tree(general).OfType<ExImage>().Single());
            Assert.Equal(general.Source.Url, Launcher.RequestedUris.Last());
            // Trim lets the match ignore spaces around the button text. Let's Play must open the
            // ad's UrlAlt, while the image tap opens its Url.
            await _Tap(Tree(Current).OfType<Button>().Single(b => b.Text.Trim() == "Let's Play"));
            Assert.Equal(general.Source.UrlAlt, Launcher.RequestedUris.Last());
        }
    }
}
