/*
 * Draws a side-menu group header as a bold white label on a ColorPurple band.
 */
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views.CellTemplates
{
    /// <summary>
    /// A group header of the side menu, showing the group's Key.
    /// </summary>
    public class MenuHeaderCell : ViewCell
    {
        public MenuHeaderCell()
        {
            var title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Tahoma",
                Margin = new Thickness(10, 0),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Binds by the name "Key" because no group type is fixed here, so each group object
            // must expose a Key property.
            title.SetBinding(Label.TextProperty, "Key");
            View = new ContentView { BackgroundColor = AppConfig.ColorPurple, Content = title };
        }
    }
}
