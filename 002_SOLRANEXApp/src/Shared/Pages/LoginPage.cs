/*
 * Builds the login screen in code: a top bar whose back button pops navigation, an instructions
 * label, email and password fields, a SHOW button laid over the password field, a login button,
 * and forgot-password and sign-up links. The LoginViewModel set as BindingContext supplies
 * Username, Password, HidePassword and IsLoading. One Command property serves all three action
 * controls, which tell it apart through their CommandParameter strings Login, Forgot and Signup.
 * The password field and its button share a RelativeLayout, so the button can be placed by
 * constraints relative to the parent's width with a per-platform horizontal offset. Everything
 * sits in a LoadingView inside a ScrollView.
 */
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.MVVM.Pages;
using System;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    public class LoginPage : ExPage
    {
        /// <summary>
        /// Shared padding of 10 units on every side, used by the link stack and by the outer
        /// layout.
        /// </summary>
        public static readonly Thickness DefaultPadding = new Thickness(10);
        Entry _EmailEntry;
        ExLabel _EmailLabel;
        ExLabel _InstructionsLabel;
        StackLayout _Layout;
        LoadingView _LoadingView;
        Entry _PasswordEntry;
        ExLabel _PasswordLabel;
        ExButton _SubmitBtn;
        Hyperlink _ForgotPasswordBtn;
        Hyperlink _Signup;
        StackLayout _LinkView;
        TopBar _TopBar;

        public LoginPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = AppConfig.MenuBackgroundColor;
            // Set before the SetBinding calls below so that their string paths resolve against
            // this view model.
            BindingContext = new LoginViewModel();
            _TopBar = new TopBar
            {
                Alignment = TextAlignment.Start,
                BtnText = AppConfig.BackButtonText,
                MinimumHeightRequest = 50,
                HeightRequest = 50,
                Command = new Command(async () => await Navigation.PopAsync()),
                Title = "Login"
            };

            _InstructionsLabel = new ExLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))  };
            _InstructionsLabel.Style = AppConfig.TextBoldStyle;
            _InstructionsLabel.Text = "Log in using your Northwind Games Account to Play for Prizes.";

            _EmailLabel = new ExLabel { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            _EmailLabel.Style = AppConfig.TextBoldStyle;
            _EmailLabel.Text = "Email Address";

            _EmailEntry = new Entry { Keyboard = Keyboard.Email, Placeholder = "Email", Style = AppConfig.EntryStyle };
            _EmailEntry.SetBinding(Entry.TextProperty, "Username");

            _PasswordLabel = new ExLabel { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))};
            _PasswordLabel.Style = AppConfig.TextBoldStyle;
            _PasswordLabel.Text = "Password";

            _PasswordEntry = new Entry { Placeholder = "Password", IsPassword = true, Text = "", Style = AppConfig.EntryStyle };
            _PasswordEntry.SetBinding(Entry.TextProperty, "Password");
            // IsPassword starts as true so the text is masked from the start; after that, this
            // binding lets the view model's HidePassword value control the masking.
            _PasswordEntry.SetBinding(Entry.IsPasswordProperty, "HidePassword");

            var btn = new Button
            {
                Text = "SHOW",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 80,
                BackgroundColor = Color.Transparent,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.End
            };

            // Each Clicked event on the SHOW button runs ShowPasswordTriggerAction; the button has
            // no command or handler of its own, so this trigger is its only behaviour.
            var btnTrigger = new EventTrigger { Event = "Clicked" };
            btnTrigger.Actions.Add(new ShowPasswordTriggerAction());

            btn.Triggers.Add(btnTrigger);

            //apple changes there password eye button to overlap the text in the password
            //so this also needs to be different on android.
            RelativeLayout RelativeLayout_PasswordEntryWithButton = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The entry is pinned at the layout's top-left, stretched to the full parent width and
            // fixed at 40 units high; the width constraint is evaluated again whenever the
            // parent's size changes.
            RelativeLayout_PasswordEntryWithButton.Children.Add(
                _PasswordEntry,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((p) => { return p.Width; }),
                Constraint.Constant(40));

            // Horizontal shift of the SHOW button relative to the parent's right edge. The
            // constraint lambda below captures this variable. Platforms other than iOS and Android
            // keep 0, which places the button's left edge exactly at the parent's right edge.
            int sideOffSet = 0;

            #pragma warning disable 0162
            if (Device.RuntimePlatform == Device.iOS)
            {
                sideOffSet = -120;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                sideOffSet = -80;
            }
            #pragma warning restore 0162

            // The button's x is the parent width plus sideOffSet, and its width is 100. With a
            // 300-wide parent, Android gives x = 220 (spanning 220–320) and iOS gives x = 180
            // (spanning 180–280). With y = -20 and a HeightRequest of 80, the button spans -20 to
            // 60, which centres it on the 40-high entry's midline at 20.
            RelativeLayout_PasswordEntryWithButton.Children.Add(
              btn,
              Constraint.RelativeToParent((p) => { return p.Width + sideOffSet; }),
              Constraint.Constant(-20),
              Constraint.Constant(100));

            _ForgotPasswordBtn = new Hyperlink { CommandParameter = "Forgot", Text = "Forgot your password?", HorizontalOptions = LayoutOptions.Center };
            _ForgotPasswordBtn.SetBinding(Hyperlink.CommandProperty, "Command");

            // The login button and both links bind to the same Command; only the parameter strings
            // Login, Forgot and Signup let the view model choose which action to run.
            _SubmitBtn = new ExButton { CommandParameter = "Login", HorizontalOptions = LayoutOptions.Center, Style = AppConfig.ButtonStyle, Text = " LOGIN " };
            _SubmitBtn.SetBinding(Button.CommandProperty, "Command");

            _Signup = new Hyperlink { CommandParameter = "Signup", HorizontalOptions = LayoutOptions.Center, Text = "Not a member? SIGN UP", VerticalOptions = LayoutOptions.EndAndExpand };
            _Signup.SetBinding(Hyperlink.CommandProperty, "Command");

            _LinkView = new StackLayout
            {
                Padding = DefaultPadding,
                MinimumHeightRequest = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    _ForgotPasswordBtn
                }
            };

            #pragma warning disable 0162
            if (Device.RuntimePlatform == Device.iOS)
            {
                _LinkView.Children.Add(_Signup);
            }
            else
            {
                _LinkView.Children.Add(_Signup);
            }
            #pragma warning restore 0162

            // Groups the label and field pairs with 10 units of padding; the password row here is
            // the RelativeLayout holding both the entry and the SHOW button, not the bare entry.
            var loginLabelBox = new StackLayout
            {
                Padding = new Thickness(10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {

                    _EmailLabel,
                    _EmailEntry,
                    _PasswordLabel,
                    RelativeLayout_PasswordEntryWithButton
                }
            };

            var instructionsBox = new StackLayout
            {
                Padding = new Thickness(10, 10),
                Children =
                {
                    _InstructionsLabel,
                    loginLabelBox,
                    _SubmitBtn
                }
            };

            // Outer column, from top to bottom: the top bar, the instructions box with the login
            // button, and then the forgot-password and sign-up links directly beneath.
            _Layout = new StackLayout
            {
                Padding = DefaultPadding,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _TopBar,
                    instructionsBox,
                    _ForgotPasswordBtn,
                    _Signup
                }
            };

            // The loading view's IsLoading follows the view model's IsLoading; the ScrollView is
            // placed outside it, so the loading view and the form scroll together.
            _LoadingView = new LoadingView { Content = _Layout, Style = AppConfig.LoadingViewStyle };
            _LoadingView.SetBinding(LoadingView.IsLoadingProperty, "IsLoading");

            Content = new ScrollView { Content = _LoadingView };
        }

        ~LoginPage()
        {
            _LoadingView = null;

            _Layout = null;
            _EmailEntry = null;
            _EmailLabel = null;
            _InstructionsLabel = null;
            _PasswordEntry = null;
            _PasswordLabel = null;
            _SubmitBtn = null;
            _TopBar = null;
        }
    }
}
