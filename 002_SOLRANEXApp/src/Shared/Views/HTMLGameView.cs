using SOLRANEX.App.Shared.Data;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views
{
    /// <summary>
    /// A hosted game page, drawn by HTMLGameViewRenderer: it loads Source, runs the scripts
    /// JavascriptRequest executes, hands the page's messages to RecievedCommand and reports the
    /// finished load through Navigated.
    /// </summary>
    public class HTMLGameView : View
    {
        #region BindableProperties
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(string), typeof(HTMLGameView), default(string));

        /// <summary>
        /// Never null by default, as the renderer subscribes to it as soon as it gets the view.
        /// </summary>
        public static readonly BindableProperty JavascriptRequestProperty = BindableProperty.Create(
            nameof(JavascriptRequest), typeof(GameRequester), typeof(HTMLGameView), null,
            defaultValueCreator: bindable => new GameRequester());

        public static readonly BindableProperty RecievedCommandProperty = BindableProperty.Create(
            nameof(RecievedCommand), typeof(Command<JavascriptResponse>), typeof(HTMLGameView), default(Command<JavascriptResponse>));

        public static readonly BindableProperty NavigatedCommandProperty = BindableProperty.Create(
            nameof(NavigatedCommand), typeof(Command<bool>), typeof(HTMLGameView), default(Command<bool>));
        #endregion

        #region Properties
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public GameRequester JavascriptRequest
        {
            get { return (GameRequester)GetValue(JavascriptRequestProperty); }
            set { SetValue(JavascriptRequestProperty, value); }
        }

        public Command<JavascriptResponse> RecievedCommand
        {
            get { return (Command<JavascriptResponse>)GetValue(RecievedCommandProperty); }
            set { SetValue(RecievedCommandProperty, value); }
        }

        public Command<bool> NavigatedCommand
        {
            get { return (Command<bool>)GetValue(NavigatedCommandProperty); }
            set { SetValue(NavigatedCommandProperty, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called by the renderer when the page has loaded; runs NavigatedCommand with the result.
        /// </summary>
        public void Navigated(bool isSuccess)
        {
            if (NavigatedCommand != null && NavigatedCommand.CanExecute(isSuccess))
            {
                NavigatedCommand.Execute(isSuccess);
            }
        }
        #endregion
    }
}
