using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLRANEX.Forms.MVVM.ViewModels
{
    /// <summary>
    /// The navigation a view model uses: its page's INavigation, plus removal of a page by its
    /// view model.
    /// </summary>
    public class ViewModelNavigation
    {
        private readonly INavigation _Navigation;

        public ViewModelNavigation(INavigation navigation)
        {
            _Navigation = navigation;
        }

        public Task PushAsync(Page page, bool animated = true)
        {
            return _Navigation.PushAsync(page, animated);
        }

        public Task<Page> PopAsync(bool animated = true)
        {
            return _Navigation.PopAsync(animated);
        }

        public Task<Page> PopModalAsync(bool animated = true)
        {
            return _Navigation.PopModalAsync(animated);
        }

        public Task PopToRootAsync(bool animated = true)
        {
            return _Navigation.PopToRootAsync(animated);
        }

        public void InsertPageBefore(Page page, Page before)
        {
            _Navigation.InsertPageBefore(page, before);
        }

        /// <summary>
        /// Removes the page bound to the view model from the stack; the top page is popped.
        /// Nothing happens when no page in the stack is bound to it.
        /// </summary>
        public async Task RemoveAsync(object viewModel)
        {
            var stack = _Navigation.NavigationStack;
            var page = stack.LastOrDefault(p => p.BindingContext == viewModel);
            if (page == null)
                return;

            if (page == stack.Last())
                await _Navigation.PopAsync(false);
            else
                _Navigation.RemovePage(page);
        }
    }
}
