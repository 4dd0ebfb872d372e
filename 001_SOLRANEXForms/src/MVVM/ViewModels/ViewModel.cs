using SOLRANEX.Core.Models;
using SOLRANEX.Forms.Services.Navigation;

namespace SOLRANEX.Forms.MVVM.ViewModels
{
    /// <summary>
    /// Base of the view models. ExPage gives it the page's Navigation and calls OnViewAppearing and
    /// OnViewDisappearing as the page appears and disappears.
    /// </summary>
    public class ViewModel : ObservableObject, IViewModel
    {
        private bool _IsBusy;
        private bool _IsLoading;
        private string _Title;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set { SetProperty(ref _IsBusy, value); }
        }

        public bool IsLoading
        {
            get { return _IsLoading; }
            set { SetProperty(ref _IsLoading, value); }
        }

        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        public INavigationService NavigationService { get; set; }

        /// <summary>
        /// The navigation of the page this view model is bound to.
        /// </summary>
        public ViewModelNavigation Navigation { get; set; }

        /// <summary>
        /// Called when the bound page appears.
        /// </summary>
        public virtual void OnViewAppearing()
        {
        }

        /// <summary>
        /// Called when the bound page disappears.
        /// </summary>
        public virtual void OnViewDisappearing()
        {
        }
    }
}
