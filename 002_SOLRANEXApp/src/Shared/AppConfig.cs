/*
 * Pages and views, such as MenuPage and the cell templates, read their colours, padding and styles
 * from these static members rather than setting their own.
 */
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Application;
using SOLRANEX.Forms.Controls;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared
{
    /// <summary>
    /// The app's colours, styles and fixed values. The colours come first: the styles below are
    /// built from them when the class is first used.
    /// </summary>
    public static class AppConfig
    {
        #region Colours
        public static readonly Color BackgroundColor = Color.White;
        public static readonly Color ColorBlue = Color.FromHex("#0077CC");
        public static readonly Color ColorPurple = Color.FromHex("#5B2A86");
        public static readonly Color MenuBackgroundColor = Color.White;
        public static readonly Color MenuTextColor = Color.FromHex("#3F3F3F");
        public static readonly Color TextColor = Color.FromHex("#3F3F3F");
        /// <summary>
        /// Static initializers run in the order they appear, so this copies ColorPurple's value. If
        /// it were moved above ColorPurple it would read the default Color.
        /// </summary>
        public static readonly Color TopBarColor = ColorPurple;
        #endregion

        #region Values
        /// <summary>
        /// Image name of the top bar's back button.
        /// </summary>
        public const string BackButtonText = "btn_back.png";

        /// <summary>
        /// Sets the same 10 units on all four sides.
        /// </summary>
        public static readonly Thickness DefaultPadding = new Thickness(10);

        /// <summary>
        /// The game page on the portal, with its game number; callers append "&amp;music=..&amp;sound=..".
        /// </summary>
        public static string RemotePageGameURL
        {
            // The service is resolved on every read. The path is joined without a separator, so
            // BaseUrl must end with one: a base ending in "/portal/" gives
            // "/portal/mgame.html?g=343".
            get { return Resolver.Resolve<IApplicationService>().RetrieveValue<string>("BaseUrl") + "mgame.html?g=343"; }
        }
        #endregion

        #region Styles
        /// <summary>
        /// These colours are literals and not the named fields. Changing TextColor, even though it
        /// holds the same grey, leaves buttons unchanged.
        /// </summary>
        public static readonly Style ButtonStyle = new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FFD51D") },
                new Setter { Property = Button.TextColorProperty, Value = Color.FromHex("#3F3F3F") },
                new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                new Setter { Property = Button.FontFamilyProperty, Value = "Tahoma" },
                new Setter { Property = Button.CornerRadiusProperty, Value = 0 }
            }
        };

        /// <summary>
        /// Reads TextColor, so entries follow any change to it along with the label styles.
        /// </summary>
        public static readonly Style EntryStyle = new Style(typeof(Entry))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#F2F2F2") },
                new Setter { Property = Entry.TextColorProperty, Value = TextColor },
                new Setter { Property = Entry.PlaceholderColorProperty, Value = Color.Gray }
            }
        };

        /// <summary>
        /// Uses LoadingView's own properties, with ColorPurple for its colour over a black
        /// background.
        /// </summary>
        public static readonly Style LoadingViewStyle = new Style(typeof(LoadingView))
        {
            Setters =
            {
                new Setter { Property = LoadingView.BackgroundColorProperty, Value = Color.Black },
                new Setter { Property = LoadingView.ColorProperty, Value = ColorPurple }
            }
        };

        /// <summary>
        /// MenuPage puts this style on each of its buttons, the Logout button included.
        /// </summary>
        public static readonly Style MenuButtonStyle = new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = ColorPurple },
                new Setter { Property = Button.TextColorProperty, Value = Color.White },
                new Setter { Property = Button.FontFamilyProperty, Value = "Tahoma" },
                new Setter { Property = Button.CornerRadiusProperty, Value = 0 }
            }
        };

        /// <summary>
        /// This style only takes effect on pages that are given it as their Style.
        /// </summary>
        public static readonly Style PageStyle = new Style(typeof(Page))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = BackgroundColor }
            }
        };

        /// <summary>
        /// TextBoldStyle and TextNormalStyle differ only in FontAttributes.Bold.
        /// </summary>
        public static readonly Style TextBoldStyle = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.TextColorProperty, Value = TextColor },
                new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                new Setter { Property = Label.FontFamilyProperty, Value = "Tahoma" }
            }
        };

        public static readonly Style TextNormalStyle = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.TextColorProperty, Value = TextColor },
                new Setter { Property = Label.FontFamilyProperty, Value = "Tahoma" }
            }
        };
        #endregion
    }
}
