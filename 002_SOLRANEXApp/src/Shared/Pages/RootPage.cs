/*
 * Sets up a master-detail root in which the menu page and the main page share one
 * RootPageViewModel. The detail is a navigation page that starts at the main page. IsPresented is
 * bound two-way, so either the page or the view model can open and close the menu.
 */
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.Forms.MVVM.Pages;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    public class RootPage : MasterDetailPage
    {
        public RootPage()
        {
            BindingContext = new RootPageViewModel();

            this.SetBinding(IsPresentedProperty, "IsPresented", BindingMode.TwoWay);

            Master = new MasterPage()
            {
                BindingContext = BindingContext
            };

            _MainPage = new MainPage()
            {
                BindingContext = BindingContext
            };

            Detail = _NavigationPage = new ExNavigationPage(_MainPage);
        }

        private MainPage _MainPage;
        private ExNavigationPage _NavigationPage;

        /// <summary>
        /// Pops the detail stack back to the main page on the main thread, without animation.
        /// </summary>
        public void GoToRootPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _NavigationPage.Navigation.PopToRootAsync(false);
            });
        }
    }
}
