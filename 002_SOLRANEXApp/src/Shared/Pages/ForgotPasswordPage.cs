/*
 * Builds a password-reset screen that is driven entirely by bindings to the page's binding
 * context. The entry writes the typed text to Email two-way. Both buttons run the same Command and
 * are told apart by their CommandParameter, "Submit" or "Back". The visible content sits in a
 * scroll view, and a loading view bound to IsLoading wraps that scroll view.
 */
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.MVVM.Pages;
using Xamarin.Forms;


namespace SOLRANEX.App.Shared.Pages
{
    public class ForgotPasswordPage : ExPage
    {
        #region View
        private ExButton _CancelBtn;

        private ExLabel _Details;

        private LoadingView _LoadingView;

        private Image _LogoImage;

        private ExButton _SubmitBtn;

        private ExLabel _Title;

        private Entry _Username;

        #endregion

        #region Constructors
        public ForgotPasswordPage()
        {
            Title = "Forgot Password";

            // CenterAndExpand centres the logo and card vertically when they are shorter than the
            // screen, and the ScrollView added below lets them scroll when they are taller.
            StackLayout layout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Padding = 30 };

            _LogoImage = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = "logo_wooh.png"
            };
            layout.Children.Add(_LogoImage);

            // The title and details labels are not added here; they go into the white body card
            // below, under the logo.
            _Title = new ExLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = AppConfig.TextBoldStyle,
                Text = "Forgot My Password"
            };

            _Details = new ExLabel
            {
                Style = AppConfig.TextNormalStyle,
                Text = "Please enter your username or email address. You will receive a link to create a new password via email."
            };

            _Username = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Style = AppConfig.EntryStyle,
                Keyboard = Keyboard.Email,
                Placeholder = "Email"
            };
            // With TwoWay, typing updates the context's Email and changes to Email in the context
            // show in the entry.
            _Username.SetBinding(Entry.TextProperty, "Email", BindingMode.TwoWay);

            _SubmitBtn = new ExButton
            {
                CommandParameter = "Submit",
                Text = " Submit ",
                Style = AppConfig.ButtonStyle
            };
            // Both buttons bind to one Command, so the command receives "Submit" or "Back" as its
            // parameter to tell which was pressed.
            _SubmitBtn.SetBinding(Button.CommandProperty, "Command");

            _CancelBtn = new ExButton
            {
                CommandParameter = "Back",
                Text = " Cancel ",
                Style = AppConfig.ButtonStyle
            };
            _CancelBtn.SetBinding(Button.CommandProperty, "Command");

            // The card stacks title, details, entry and a horizontal row holding the two buttons,
            // 5 units apart.
            StackLayout body = new StackLayout
            {
                Padding = AppConfig.DefaultPadding,
                Spacing = 5,
                BackgroundColor = Color.White,
                Children =
                {
                    _Title,
                    _Details,
                    _Username,
                    new StackLayout
                    {
                        Children = { _SubmitBtn, _CancelBtn },
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = 5,
                        Orientation = StackOrientation.Horizontal
                    }
                }
            };
            layout.Children.Add(body);

            var scroll = new ScrollView
            {
                Content = layout
            };

            _LoadingView = new LoadingView(scroll);
            // The nameof expression yields the plain path "IsLoading", which is resolved against
            // the page's binding context, not against a web view.
            _LoadingView.SetBinding(LoadingView.IsLoadingProperty, nameof(SOLRANEX.Forms.Controls.ExWebView.IsLoading), BindingMode.Default);
            Content = _LoadingView;
        }
        #endregion
    }
}
