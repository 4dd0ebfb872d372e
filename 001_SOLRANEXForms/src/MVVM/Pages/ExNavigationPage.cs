using System.Linq;
using Xamarin.Forms;

namespace SOLRANEX.Forms.MVVM.Pages
{
    /// <summary>
    /// Navigation page that tells INavigationAware view models when their page is navigated to or
    /// from: on push, pop, pop to root, and for the root when this page first appears.
    /// </summary>
    public class ExNavigationPage : NavigationPage
    {
        private bool _HasAppeared;

        public ExNavigationPage(Page root) : base(root)
        {
            Pushed += (sender, e) => _Navigated(_PageBelow(e.Page), e.Page);
            Popped += (sender, e) => _Navigated(e.Page, CurrentPage);
            PoppedToRoot += (sender, e) => _Navigated((e as PoppedToRootEventArgs)?.PoppedPages.LastOrDefault(), CurrentPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!_HasAppeared)
            {
                _HasAppeared = true;
                _Navigated(null, CurrentPage);
            }
        }

        private Page _PageBelow(Page page)
        {
            var stack = Navigation.NavigationStack.ToList();
            var index = stack.IndexOf(page);
            return index > 0 ? stack[index - 1] : null;
        }

        private static void _Navigated(Page from, Page to)
        {
            (from?.BindingContext as INavigationAware)?.OnNavigatingFrom(to);
            (to?.BindingContext as INavigationAware)?.OnNavigatingTo(from);
        }
    }
}
