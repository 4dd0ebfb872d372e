/*
 * Gives each notification popup the same layout: a white card centred on a dimmed backdrop.
 * Subclasses supply only their fixed text and their view model. The base class makes the view
 * model the binding context, so the button's binding resolves against it.
 */
using Rg.Plugins.Popup.Pages;
using SOLRANEX.App.Shared.ViewModels.NotificationViewModels;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views.NotificationViews
{
    /// <summary>
    /// A modal popup with a title, a message and an "Ok" button that runs the view model's
    /// Command with "Ok". A tap on the backdrop does not close it.
    /// </summary>
    public abstract class NotificationView : PopupPage
    {
        protected NotificationView(string title, string message, NotificationViewModel viewModel)
        {
            BindingContext = viewModel;
            // Black at 30% opacity, so the page underneath stays visible but dimmed.
            BackgroundColor = new Color(0, 0, 0, 0.3);
            CloseWhenBackgroundIsClicked = false;
            Padding = 50;

            var okButton = new ExButton
            {
                CommandParameter = "Ok",
                HorizontalOptions = LayoutOptions.Center,
                Style = AppConfig.ButtonStyle,
                Text = " OK ",
                WidthRequest = 130
            };
            // A path-only binding resolves against BindingContext, which is the view model set
            // above, and the fixed CommandParameter passes "Ok" on each press.
            okButton.SetBinding(Button.CommandProperty, nameof(NotificationViewModel.Command));

            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                Padding = 20,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new ExLabel { FontSize = 20.5, HorizontalOptions = LayoutOptions.Center, Style = AppConfig.TextBoldStyle, Text = title },
                    new ExLabel { FontSize = 18.5, HorizontalTextAlignment = TextAlignment.Center, Style = AppConfig.TextNormalStyle, Text = message },
                    okButton
                }
            };
        }
    }
}
