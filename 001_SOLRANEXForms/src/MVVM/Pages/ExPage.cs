using SOLRANEX.Forms.MVVM.ViewModels;
using Xamarin.Forms;

namespace SOLRANEX.Forms.MVVM.Pages
{
    /// <summary>
    /// Content page that hands its navigation to its view model (when the binding context changes)
    /// and tells it when the page appears and disappears.
    /// </summary>
    public class ExPage : ContentPage
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            GiveNavigation(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ViewModel)?.OnViewAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ViewModel)?.OnViewDisappearing();
        }

        /// <summary>
        /// The page's Navigation follows the page wherever it is pushed, so it is handed over once.
        /// </summary>
        internal static void GiveNavigation(Page page)
        {
            var viewModel = page.BindingContext as IViewModel;
            if (viewModel != null)
                viewModel.Navigation = new ViewModelNavigation(page.Navigation);
        }
    }
}
