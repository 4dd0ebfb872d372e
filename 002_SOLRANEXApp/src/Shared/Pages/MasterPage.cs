/*
 * Side menu page showing a grouped, bound list of menu items. Group headers read each group's Key,
 * and a tap on an item goes to the same MenuCommand the main page buttons use.
 */
using SOLRANEX.Forms;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.MVVM.Pages;
using SOLRANEX.App.Shared.Views.CellTemplates;
using Xamarin.Forms;
namespace SOLRANEX.App.Shared.Pages
{
    /// <summary>
    /// Master page, side menu.
    /// </summary>
    public class MasterPage : ExPage
    {
        ExListView _Body;

        public MasterPage()
        {
            // Arguments follow the OnPlatform order iOS, Android, Windows Phone: purple on iOS,
            // transparent on Android, default elsewhere.
            BackgroundColor = Device.OnPlatform<Color>(SOLRANEX.App.Shared.AppConfig.ColorPurple, Color.Transparent, Color.Default);
            Title = "Menu";
            var height = 40.0;
            var cachedType = ListViewCachingStrategy.RetainElement;
            // RetainElement keeps one cell per item instead of recycling; rows are a fixed 40
            // units, and the one-space footer gives the list a footer.
            _Body = new ExListView(cachedType)
            {
                IsGroupingEnabled = true,
                GroupHeaderTemplate = new DataTemplate(typeof(MenuHeaderCell)),               
                ItemTemplate = new DataTemplate(typeof(MasterItemCellTemplate)),
                RowHeight = (int)height,
                Footer = " ",
                GroupDisplayBinding = new Binding("Key"),
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.White
            };

            _Body.SetBinding(ListView.ItemsSourceProperty, "MenuItems");
            // Item taps run MenuCommand with the tapped item.
            _Body.SetBinding(ExListView.ItemTappedCommandProperty, nameof(ViewModels.RootPageViewModel.MenuCommand));
            _Body.SetBinding(ExListView.IsLoadingProperty, "IsLoading");

            this.Content = _Body;
        }
    }
}
