/*
 * Builds the menu in code: a TopBar and ExButtons in a StackLayout, inside a ScrollView wrapped by
 * a LoadingView. Everything binds to a MenuViewModel that the page creates itself. Buttons are
 * added to _Layout in call order, so the order of the calls below is the order on screen.
 */
using System.Collections.Generic;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.MVVM.Pages;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    /// <summary>
    /// The menu, pushed from the main page: the content pages, Feedback and, while signed in,
    /// Account History and Logout. Each button runs a MenuViewModel command.
    /// </summary>
    public class MenuPage : ExPage
    {
        private LoadingView _LoadingView;
        private StackLayout _Layout;
        private TopBar _TopBar;

        public MenuPage()
        {
            // The TopBar shows the title and the back button, so the navigation page's own bar is
            // hidden.
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new MenuViewModel();
            BackgroundColor = AppConfig.MenuBackgroundColor;

            _TopBar = new TopBar
            {
                Alignment = TextAlignment.Start,
                BtnText = AppConfig.BackButtonText,
                CommandParameter = "Back",
                HeightRequest = 60,
                Title = "Menu"
            };
            // The back button sends "Back" to the same NavigationCommand the menu buttons use.
            _TopBar.SetBinding(TopBar.CommandProperty, nameof(MenuViewModel.NavigationCommand));

            // _Layout must exist before _AddButton runs, because each button is added to it.
            _Layout = new StackLayout { Padding = AppConfig.DefaultPadding, Spacing = 10, Children = { _TopBar } };

            // The content pages carry their title and their page on the portal.
            _AddButton("How To Play", new KeyValuePair<string, string>("How To Play", "mcontent.html?a=how_to_play_1&p=1"));
            _AddButton("Rules", new KeyValuePair<string, string>("Rules", "mcontent.html?a=rules_1&p=1"));
            _AddButton("Prize Table", new KeyValuePair<string, string>("Prize Table", "mcontent.html?a=prizes_1&p=1"));
            _AddButton("FAQ's", new KeyValuePair<string, string>("FAQ's", "mcontent.html?a=faq_1&p=1"));
            _AddButton("Terms and Conditions", new KeyValuePair<string, string>("Terms and Conditions", "mcontent.html?a=terms_of_use&p=1"));
            // Feedback and Account History pass plain strings, while the content pages pass title
            // and page pairs. NavigationCommand therefore receives either type.
            _AddButton("Feedback", "Feedback");
            // Account History is shown only while IsAuthenticated is true.
            _AddButton("Account History", "AccountHistory").SetBinding(IsVisibleProperty, nameof(MenuViewModel.IsAuthenticated));

            // Logout runs LogoutCommand. App.PushLoginPageAndPopEntriesPage checks for a MenuPage
            // on top whose MenuViewModel IsBusy and then inserts LoginPage beneath it.
            var logout = new ExButton { Style = AppConfig.MenuButtonStyle, Text = "Logout" };
            logout.SetBinding(Button.CommandProperty, nameof(MenuViewModel.LogoutCommand));
            logout.SetBinding(IsVisibleProperty, nameof(MenuViewModel.IsAuthenticated));
            _Layout.Children.Add(logout);

            // IsLoading drives the LoadingView over the whole scrollable menu.
            _LoadingView = new LoadingView { Content = new ScrollView { Content = _Layout }, Style = AppConfig.LoadingViewStyle };
            _LoadingView.SetBinding(LoadingView.IsLoadingProperty, nameof(MenuViewModel.IsLoading));

            Content = _LoadingView;
        }

        /// <summary>
        /// Returns the button so a caller can add its own bindings, as Account History does for
        /// visibility.
        /// </summary>
        private ExButton _AddButton(string text, object parameter)
        {
            var button = new ExButton { CommandParameter = parameter, Style = AppConfig.MenuButtonStyle, Text = text };
            button.SetBinding(Button.CommandProperty, nameof(MenuViewModel.NavigationCommand));
            _Layout.Children.Add(button);
            return button;
        }
    }
}
