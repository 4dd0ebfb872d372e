using Xamarin.Forms;

namespace SOLRANEX.Forms.MVVM.ViewModels
{
    /// <summary>
    /// View model that is told when its page is navigated to and from.
    /// </summary>
    public class NavigationAwareViewModel : ViewModel, INavigationAware
    {
        public virtual void OnNavigatingTo(Page previousView)
        {
        }

        public virtual void OnNavigatingFrom(Page nextView)
        {
        }
    }
}
