/*
 * Page abstraction with navigation hooks, a binding context and a conversion to an untyped page
 * object.
 */
using Xamarin.Forms;

namespace SOLRANEX.Forms.MVVM.Pages
{
    public interface IPage
    {
        INavigation Navigation { get; }
        void NavigatingTo(IPage previousPage, object argument);
        void NavigatingFrom(IPage nextPage);
        object BindingContext { get; set; }

        object ToNativePage();
    }
}
