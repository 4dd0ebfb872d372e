/*
 * Shows a modal popup with a title, a message with its HTML tags removed, and one button per
 * supplied label. The popup sits over a semi-transparent black backdrop, and tapping the backdrop
 * does not close it. Every button runs the same caller-supplied command with its own label as the
 * parameter. Reacting to the choice, including closing the popup, is left to that command.
 */
using SOLRANEX.Forms;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.Data;
using SOLRANEX.Forms.MVVM.Pages;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    class ShowMessagePage : PopupPage
    {
        /// <summary>
        /// The created buttons are kept in the same order as the labels passed in.
        /// </summary>
        private List<ExButton> _Buttons;
        private ExLabel _Title;
        private ExLabel _Message;

        public ShowMessagePage(string title, string msg, List<string> buttonLabels, Command buttonClicked)
        {
            Title = title;

            // Black at 0.3 alpha dims the page underneath while keeping it visible.
            BackgroundColor = new Color(0, 0, 0, 0.3);
            // Since the backdrop can't dismiss the popup, the buttons are the only way out; an
            // empty label list leaves it with no way to close through this page.
            CloseWhenBackgroundIsClicked = false;

            Padding = 50;

            var buttonsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(30, 3, 30, 0),
                Spacing = 5,
                Orientation = StackOrientation.Horizontal
            };
            _Buttons = new List<ExButton>();
            // A null buttonLabels throws here, because foreach needs a list.
            foreach (var btn in buttonLabels)
            {
                // The label doubles as CommandParameter, so with labels "Yes" and "No" the command
                // receives "Yes" or "No"; duplicate labels cannot be told apart.
                var newButton = new ExButton()
                {
                    Command = buttonClicked,
                    CommandParameter = btn,
                    Style = AppConfig.ButtonStyle,
                    Text = btn,
                    FontSize = 16,
                    WidthRequest = 130
                };
                _Buttons.Add(newButton);
                buttonsLayout.Children.Add(newButton);
            }

            this.Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = 20,
                BackgroundColor = new Color(255, 255, 255, 1),
                Children =
                {
                    (_Title = new ExLabel()
                    {
                         HorizontalOptions = LayoutOptions.Center,
                         Style = AppConfig.TextBoldStyle,
                         Text = title,
                         FontSize = 20.5
                    }),
                    (_Message = new ExLabel
                     {
                         Text = stripHtml(msg),
                         FontSize = 18.5,
                         Style = AppConfig.TextNormalStyle,
                         HorizontalTextAlignment = TextAlignment.Center
                     }),
                    buttonsLayout
                }
            };
        }

        /// <summary>
        /// Parses the message as HTML and returns only its text nodes, so "&lt;b&gt;Hi&lt;/b&gt;
        /// there" becomes "Hi there".
        /// </summary>
        private string stripHtml(string msg)
        {
            var document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(msg);
            return document.DocumentNode.InnerText; 
        }

    }
}
