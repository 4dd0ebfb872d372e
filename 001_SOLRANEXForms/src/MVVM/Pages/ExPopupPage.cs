using Rg.Plugins.Popup.Pages;
using SOLRANEX.Forms.MVVM.ViewModels;

namespace SOLRANEX.Forms.MVVM.Pages
{
    /// <summary>
    /// Popup page that hands its navigation and appearing to its view model as ExPage does.
    /// </summary>
    public class ExPopupPage : PopupPage
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ExPage.GiveNavigation(this);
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
    }
}
