/*
 * Checks that launching through the Android main activity leaves the shared app on its main page
 * with its view model, the user service and three app analytics services registered, the ads
 * loaded, the music icon following the cached setting, the version label shown and the first
 * session logged. Tree, its walker over logical children, is also used by the other app tests to
 * find controls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLRANEX.App.Droid;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Services.Mobile;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Analytics;
using SOLRANEX.Core.Services.Caching;
using SOLRANEX.Core.Services.User;
using Xamarin.Forms;
using Xunit;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// Placed in the App collection, so it runs against the same fixture and app instance as the
    /// session tests.
    /// </summary>
    [Collection("App")]
    public class StartTests
    {
        /// <summary>
        /// Every element under an element, itself included.
        /// </summary>
        public static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        [Fact]
        public async Task MainActivity_StartsTheAppOnItsMainScreen()
        {
            Assert.IsType<SOLRANEX.App.Shared.App>(Application.Current);
            var main = Assert.IsType<MainPage>(AppFixture.Navigation.CurrentPage);
            Assert.IsType<RootPageViewModel>(main.BindingContext);

            Assert.NotNull(Resolver.Resolve<IUserService>());
            // Counts only the analytics services defined in the Android app's assembly; any other
            // registered IAnalyticsService types are left out of the count.
            Assert.Equal(3, Resolver.ResolveAll<IAnalyticsService>().Count(s => s.GetType().Assembly == typeof(MainActivity).Assembly));

            // Ads load asynchronously after launch, so the test waits until both ad infos are set
            // before reading them.
            await AppFixture.Until(() => AppFixture.Root.AdInfo != null && AppFixture.Root.BuyAdInfo != null);
            // The ad image URL must be the configured BaseUrl followed by the ads folder.
            Assert.StartsWith(Resolver.Resolve<SOLRANEX.Core.Services.Application.IApplicationService>().RetrieveValue<string>("BaseUrl") + "ads/", AppFixture.Root.AdInfo.Image);
            Assert.NotNull(AppFixture.Root.BuyAdInfo);

            var cache = Resolver.Resolve<ICachingService>();
            // The expected icon follows the cached MusicToggle value, with true passed as the
            // value to use when nothing is cached.
            Assert.Equal(cache.Get("MusicToggle", true) ? "btn_music_on.png" : "btn_music_off.png", AppFixture.Root.MusicImageSource);

            Assert.Contains(Tree(main).OfType<Label>(), l => l.Text == "App Version: 1.0.0");
            // Session id 1 marks the first launch on the fixture's database.
            Assert.Contains(Resolver.Resolve<IMobileService>().All(), e => e.EventKey == "OnStart" && e.SessionID == 1);
        }
    }
}
