using SOLRANEX.Core.Services.Game;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views.CellTemplates
{
    /// <summary>
    /// A row of the account history (a GameHistoryItem): date, game number and result. A result
    /// that won a coupon is a link that runs the given command with the row.
    /// </summary>
    public class HistoryItemCellTemplate : ViewCell
    {
        private Hyperlink _Coupon;
        private Label _Result;

        public HistoryItemCellTemplate(Command couponCommand)
        {
            var date = new Label { FontFamily = "Tahoma", TextColor = AppConfig.TextColor, VerticalTextAlignment = TextAlignment.Center };
            date.SetBinding(Label.TextProperty, nameof(GameHistoryItem.Date));
            var game = new Label { FontFamily = "Tahoma", TextColor = AppConfig.TextColor, VerticalTextAlignment = TextAlignment.Center };
            game.SetBinding(Label.TextProperty, nameof(GameHistoryItem.Game));
            _Result = new Label { FontFamily = "Tahoma", TextColor = AppConfig.TextColor, VerticalTextAlignment = TextAlignment.Center };
            _Result.SetBinding(Label.TextProperty, nameof(GameHistoryItem.Result));
            _Coupon = new Hyperlink { Command = couponCommand, FontFamily = "Tahoma", IsVisible = false, VerticalTextAlignment = TextAlignment.Center };
            _Coupon.SetBinding(Label.TextProperty, nameof(GameHistoryItem.Result));
            _Coupon.SetBinding(Hyperlink.CommandParameterProperty, ".");

            var grid = CreateGrid();
            grid.Children.Add(date, 0, 0);
            grid.Children.Add(game, 1, 0);
            grid.Children.Add(_Result, 2, 0);
            grid.Children.Add(_Coupon, 2, 0);
            View = grid;
        }

        /// <summary>
        /// The three columns the rows and HistoryHeaderTemplate share.
        /// </summary>
        internal static Grid CreateGrid()
        {
            return new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                },
                ColumnSpacing = 5
            };
        }

        /// <summary>
        /// Shows the link in place of the plain result when the row has a coupon.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var hasCoupon = (BindingContext as GameHistoryItem)?.Coupon != null;
            _Coupon.IsVisible = hasCoupon;
            _Result.IsVisible = !hasCoupon;
        }
    }
}
