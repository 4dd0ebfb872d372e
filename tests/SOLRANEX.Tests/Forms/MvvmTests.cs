/*
 * Tests that ExPage and ExNavigationPage pass navigation and appearing events to the view models
 * set as each page's BindingContext, and that a view model can push and remove pages through its
 * own Navigation. RecordingViewModel logs every hook as a short string naming the other page's
 * view-model title, so each test compares ordered logs. The test class constructor runs
 * TestPlatform.Init, so Forms is initialised before any page is built.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Forms.MVVM.Pages;
using SOLRANEX.Forms.MVVM.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SOLRANEX.Tests.Forms
{
    public class RecordingViewModel : NavigationAwareViewModel
    {
        public RecordingViewModel(string name)
        {
            Title = name;
        }

        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// If the other page is null or its BindingContext is not a ViewModel, the ?. chain yields
        /// null and the entry is just "to from ".
        /// </summary>
        public override void OnNavigatingTo(Page previousView) => Calls.Add("to from " + (previousView?.BindingContext as ViewModel)?.Title);

        public override void OnNavigatingFrom(Page nextView) => Calls.Add("from to " + (nextView?.BindingContext as ViewModel)?.Title);

        public override void OnViewAppearing() => Calls.Add("appearing");

        public override void OnViewDisappearing() => Calls.Add("disappearing");
    }

    public class MvvmTests
    {
        public MvvmTests()
        {
            // xUnit builds a new instance for each test, so Init runs before every test.
            TestPlatform.Init();
        }

        [Fact]
        public async Task ExPageAndExNavigationPage_HandNavigationAndAppearingToViewModels()
        {
            var rootViewModel = new RecordingViewModel("root");
            var viewModel = new RecordingViewModel("second");
            var navigationPage = new ExNavigationPage(new ExPage { BindingContext = rootViewModel });
            var page = new ExPage { BindingContext = viewModel };

            await rootViewModel.Navigation.PushAsync(page, false);
            page.SendAppearing();
            page.SendDisappearing();
            // RemoveAsync is given the view model, not the page; the test expects it to find and
            // remove the page bound to that view model.
            await viewModel.Navigation.RemoveAsync(viewModel);

            // The push logs "from to second" on root and "to from root" on second; the removal
            // then logs "from to root" on second and "to from second" on root.
            Assert.Equal(new[] { "from to second", "to from second" }, rootViewModel.Calls);
            Assert.Equal(new[] { "to from root", "appearing", "disappearing", "from to root" }, viewModel.Calls);
            // After the removal, the stack is down to the root page again.
            Assert.Same(navigationPage.RootPage, navigationPage.CurrentPage);
        }

        [Fact]
        public async Task ViewModelNavigation_RemovesAPageBelowTheTopByItsViewModel()
        {
            var rootViewModel = new RecordingViewModel("root");
            var middleViewModel = new RecordingViewModel("middle");
            var navigationPage = new ExNavigationPage(new ExPage { BindingContext = rootViewModel });
            await rootViewModel.Navigation.PushAsync(new ExPage { BindingContext = middleViewModel }, false);
            var top = new ExPage();
            await middleViewModel.Navigation.PushAsync(top, false);

            await middleViewModel.Navigation.RemoveAsync(middleViewModel);
            // An object bound to no page must change nothing and must not throw; the stack
            // asserted below shows that nothing else was removed.
            await rootViewModel.Navigation.RemoveAsync(new object());

            // Removing the middle page keeps the top page and the root, in the same order.
            Assert.Equal(new Page[] { navigationPage.RootPage, top }, navigationPage.Navigation.NavigationStack);
        }
    }
}
