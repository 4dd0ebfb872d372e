/*
 * Lays out one side-menu row: a fixed 30 by 30 image and a label placed side by side, both bound
 * to MasterItem properties.
 */
using SOLRANEX.App.Shared.Data;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views.CellTemplates
{
    /// <summary>
    /// A side-menu entry (a MasterItem): its icon, when it has one, and its text.
    /// </summary>
    public class MasterItemCellTemplate : ViewCell
    {
        public MasterItemCellTemplate()
        {
            var icon = new Image { Aspect = Aspect.AspectFit, HeightRequest = 30, WidthRequest = 30 };
            icon.SetBinding(Image.SourceProperty, nameof(MasterItem.IconSource));
            // A hidden child takes no room in the StackLayout, so the text moves to the left edge
            // when there is no icon.
            icon.SetBinding(VisualElement.IsVisibleProperty, nameof(MasterItem.HasIconSource));

            var text = new Label { FontFamily = "Tahoma", TextColor = AppConfig.MenuTextColor, VerticalTextAlignment = TextAlignment.Center };
            text.SetBinding(Label.TextProperty, nameof(MasterItem.Text));

            // Thickness(10, 5) gives 10 on the left and right and 5 on the top and bottom.
            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 5),
                Children = { icon, text }
            };
        }
    }
}
