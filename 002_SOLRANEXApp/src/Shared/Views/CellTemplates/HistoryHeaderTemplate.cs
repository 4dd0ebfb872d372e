using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views.CellTemplates
{
    /// <summary>
    /// The column titles over the account history list, in the columns of HistoryItemCellTemplate.
    /// </summary>
    public class HistoryHeaderTemplate : ContentView
    {
        public HistoryHeaderTemplate()
        {
            var grid = HistoryItemCellTemplate.CreateGrid();
            grid.Children.Add(_Title("Date"), 0, 0);
            grid.Children.Add(_Title("Game"), 1, 0);
            grid.Children.Add(_Title("Result"), 2, 0);
            Content = grid;
        }

        private static Label _Title(string text)
        {
            return new Label { FontAttributes = FontAttributes.Bold, FontFamily = "Tahoma", Text = text, TextColor = AppConfig.TextColor };
        }
    }
}
