using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bundle = Android.OS.Bundle;
using Microsoft.AspNetCore.Builder;
using Portal;
using Rg.Plugins.Popup.Services;
using SOLRANEX.App.Droid;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms.Android.Controls;
using SOLRANEX.Forms.Controls;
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

        public static Page Current => Navigation.CurrentPage;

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

        /// <summary>
        /// Back to the main screen, signed out, no popups and no alerts.
        /// </summary>
        public static async Task Reset()
        {
            FormsAppCompatActivity.AlertAnswer = false;
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
            var users = Resolver.Resolve<IUserService>();
            if (users.Authenticated)
            {
                await users.UnAuthenticate(false);
            }
            await Navigation.PopToRootAsync(false);
            Alerts.Clear();
        }

        /// <summary>
        /// Runs a control's Command with its CommandParameter, as a tap does.
        /// </summary>
        public static void Tap(Element control)
        {
            var type = control.GetType();
            var command = (System.Windows.Input.ICommand)type.GetProperty("Command").GetValue(control);
            var parameter = type.GetProperty("CommandParameter").GetValue(control);
            Assert.True(command.CanExecute(parameter));
            command.Execute(parameter);
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            StartTests.Tree(root).OfType<T>().First(e => match == null || match(e));

        /// <summary>
        /// The native web view the platform made for the page's ExWebView.
        /// </summary>
        public static Android.Webkit.WebView Web(Page page) =>
            ((ExWebViewRenderer)Platform.GetRenderer(Find<ExWebView>(page))).Control;

        public void Dispose()
        {
            Activity.PerformPause();
            Activity.PerformStop();
            Activity.PerformDestroy();
            PortalServer.Stop(Portal);
        }
    }
}
