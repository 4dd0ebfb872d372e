/*
 * Two hooks, each receiving the other page involved in a navigation.
 */
using Xamarin.Forms;

namespace SOLRANEX.Forms.MVVM
{
    public interface INavigationAware
    {
        void OnNavigatingTo(Page previousView);
        void OnNavigatingFrom(Page nextView);
    }
}
