using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views
{
    /// <summary>
    /// Covers the game page while the game loads: a running indicator and a caption on the
    /// app's background.
    /// </summary>
    public class GameLoadingView : ContentView
    {
        public GameLoadingView()
        {
            BackgroundColor = AppConfig.BackgroundColor;
            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new ActivityIndicator { Color = AppConfig.ColorPurple, IsRunning = true },
                    new Label { FontFamily = "Tahoma", Text = "Loading . . .", TextColor = AppConfig.TextColor }
                }
            };
        }
    }
}
