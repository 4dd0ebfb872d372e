using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bundle = Android.OS.Bundle;
using Microsoft.AspNetCore.Builder;
using Portal;
using SOLRANEX.App.Droid;
using SOLRANEX.App.Shared.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Xunit.Abstractions;

namespace SOLRANEX.Tests.App
{
    /// <summary>
    /// The app runs once in a test process, so its tests share one start and run before the
    /// tests that load the services afresh.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    public class AppFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName == "App" ? 0 : 1).ThenBy(c => c.DisplayName, StringComparer.Ordinal);
    }

    /// <summary>
    /// Starts the portal stand-in on a free loopback port and the app as the Launcher does, with
    /// PORTAL_URL pointing at the portal and a fresh home folder for the app's databases.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("solranex-home").FullName);
            Portal = PortalServer.Start("http://127.0.0.1:0");
            BaseUrl = PortalServer.BaseUrl(Portal);
            Environment.SetEnvironmentVariable("PORTAL_URL", BaseUrl);
            Activity = new MainActivity();
            Activity.PerformCreate(new Bundle());
            Activity.PerformStart();
            Activity.PerformResume();
        }

        public MainActivity Activity { get; }

        public WebApplication Portal { get; }

        public string BaseUrl { get; }

        public static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;

        public static RootPageViewModel Root => (RootPageViewModel)Navigation.RootPage.BindingContext;

        /// <summary>
        /// The alerts shown since the test began.
        /// </summary>
        public static List<AlertArguments> Alerts => FormsAppCompatActivity.Alerts;

        /// <summary>
        /// Waits up to five seconds for the app's asynchronous work to reach a state.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            Activity.PerformPause();
            Activity.PerformStop();
            Activity.PerformDestroy();
            PortalServer.Stop(Portal);
        }
    }
}
