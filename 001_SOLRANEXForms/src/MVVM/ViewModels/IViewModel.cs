/*
 * View-model contract with busy and loading flags and two navigation entry points, a service and a
 * ViewModelNavigation, both settable. PublicAPI marks members as used from outside.
 */
using JetBrains.Annotations;
using SOLRANEX.Forms.Services.Navigation;

namespace SOLRANEX.Forms.MVVM.ViewModels
{
    [PublicAPI]
    public interface IViewModel
    {
        bool IsBusy { get; set; }
        bool IsLoading { get; set; }
        [PublicAPI]
        INavigationService NavigationService { get; set; }

        /// <summary>
        /// Gets or sets the navigation.
        /// </summary>
        /// <value>The navigation.</value>
        [PublicAPI]
        ViewModelNavigation Navigation { get; set; }
    }
}
