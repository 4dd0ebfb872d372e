/*
 * Builds a page whose only content is a rich text view inside a scroll view, wrapped in a loading
 * overlay. The page itself sets no BindingContext, so its text and loading state come from
 * whatever context the page is given.
 */
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.MVVM.Pages;
using SOLRANEX.Forms.Templates.ContentViews.RichTextViews;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    /// <summary>
    /// Shows markup text bound from the view model's "TextProperty" inside a scroll view, with a
    /// loading overlay bound to "IsLoading".
    /// </summary>
    public class RichContentPage : ExPage
    {
        #region Property Members
        private LoadingView _LoadingView;
        private RichTextView _RichTextView;
        #endregion Property Members

        public RichContentPage()
        {
            Style = AppConfig.PageStyle;

            // Every colour in the config is black, so headers and table text match the body text.
            _RichTextView = new RichTextView
            {
                Margin = new Thickness(10),
                Config = new RichTextConfig
                {
                    BodyColor = Color.Black,
                    Header1Color = Color.Black,
                    Header2Color = Color.Black,
                    Header3Color = Color.Black,
                    TableBodyTextColor = Color.Black,
                    TableHeaderTextColor = Color.Black,
                }
            };
            // The binding path is the literal name TextProperty on the view model, not the view's
            // bindable property.
            _RichTextView.SetBinding(RichTextView.TextProperty, "TextProperty");

            var scrollView = new ScrollView
            {
                Content = _RichTextView,
            };

            _LoadingView = new LoadingView
            {
                Content = scrollView,
            };
            _LoadingView.SetBinding(LoadingView.IsLoadingProperty, "IsLoading");

            Content = _LoadingView;
        }
    }
}
