/*
 * Builds a feedback form screen entirely in code: a top bar whose back button pops the navigation
 * stack, then name, email, subject and message fields in a white frame, and a submit button. Every
 * field and the button bind by property name to the FeedbackPageViewModel set as BindingContext.
 * The page therefore holds no form state of its own, and the view model owns the input, the
 * enabled state and the loading flag. The whole form is wrapped in a ScrollView inside a
 * LoadingView whose IsLoading property follows the view model.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;

namespace SOLRANEX.App.Shared.Pages
{
    class FeedbackPage : ContentPage
    {
        private TopBar _TopBar;

        public FeedbackPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = AppConfig.MenuBackgroundColor;
            // Set before the SetBinding calls below so their string paths resolve against this
            // view model; because the paths are plain strings, renaming a view model property
            // leaves the matching field unbound without a compile error.
            BindingContext = new FeedbackPageViewModel();

            _TopBar = new TopBar
            {
                Alignment = TextAlignment.Start,
                Title = "Feedback",
                BtnText = AppConfig.BackButtonText,
                Command = new Command(async () => await Navigation.PopAsync()),
                HeightRequest = 60
            };

            var nameEntry = new Entry();
            nameEntry.BackgroundColor = Color.FromHex("#F2F2F2");
            nameEntry.Placeholder = "Name";
            nameEntry.TextColor = AppConfig.TextColor;
            nameEntry.SetBinding(Entry.TextProperty, "Name");
            // Only the name and email fields bind their background colour and enabled state; the
            // subject and message fields keep the fixed #F2F2F2 background and stay editable
            // whatever the view model sets.
            nameEntry.SetBinding(Entry.BackgroundColorProperty, "EntryBGColor");
            nameEntry.SetBinding(Entry.IsEnabledProperty, "IsEnabled");

            var emailEntry = new Entry();
            emailEntry.BackgroundColor = Color.FromHex("#F2F2F2");
            emailEntry.Keyboard = Keyboard.Email;
            emailEntry.Placeholder = "Email Address";
            emailEntry.TextColor = AppConfig.TextColor;
            emailEntry.SetBinding(Entry.TextProperty, "Email");
            emailEntry.SetBinding(Entry.BackgroundColorProperty, "EntryBGColor");
            emailEntry.SetBinding(Entry.IsEnabledProperty, "IsEnabled");


            var subjectEntry = new Entry();
            subjectEntry.BackgroundColor = Color.FromHex("#F2F2F2");
            subjectEntry.Placeholder = "Subject";
            subjectEntry.TextColor = AppConfig.TextColor;
            subjectEntry.SetBinding(Entry.TextProperty, "Subject");

            var messageLbl = new Label { Text = "Please enter your message below", TextColor = AppConfig.TextColor };

            var messageHr = new BoxView { Color = AppConfig.TextColor, HeightRequest = 2, Opacity = .5d };

            var messageEntry = new Editor();
            messageEntry.BackgroundColor = Color.FromHex("#F2F2F2");
            messageEntry.HeightRequest = 100;
            messageEntry.VerticalOptions = LayoutOptions.FillAndExpand;
            messageEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            messageEntry.TextColor = AppConfig.TextColor;
            messageEntry.SetBinding(Editor.TextProperty, "Message");

            // When tapped, the bound Command receives CommandParameter "Submit", which lets a
            // single view model command tell this action apart.
            var btn = new ExButton
            {
                CommandParameter = "Submit",
                CTA = "Submit Feedback",
                Text = " Send Feedback ",
                Style = AppConfig.ButtonStyle
            };

            btn.SetBinding(ExButton.CommandProperty, "Command");

            var frame = new Frame { HasShadow = false };
            frame.VerticalOptions = LayoutOptions.Center;
            frame.Padding = AppConfig.DefaultPadding;
            frame.BackgroundColor = Color.White;
            frame.Content = new StackLayout
            {
                Children = { nameEntry, emailEntry, subjectEntry, messageLbl, messageEntry, btn }
            };

            var layout = new StackLayout()
            {
                Children =
                {
                    _TopBar,
                    frame
                }
            };

            // The form is wrapped first in a ScrollView, so it can scroll when its height exceeds
            // the screen, and then in LoadingView; the 30-unit horizontal and 10-unit vertical
            // padding applies around both.
            var loadingView = new LoadingView(new ScrollView { Content = layout });
            loadingView.Padding = new Thickness(30, 10);
            loadingView.Style = AppConfig.LoadingViewStyle;
            loadingView.SetBinding(LoadingView.IsLoadingProperty, "IsLoading");

            Content = loadingView;
        }
    }
}
