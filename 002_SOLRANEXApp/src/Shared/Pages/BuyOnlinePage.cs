/*
 * Builds a page with no system navigation bar that shows a top bar, a description, a bound image
 * ad, a button that opens a link in the device browser, and a short note below it. The
 * BindingContext is a BuyOnlinePageViewModel, and the ad binds its image source, loading flag and
 * tap command to that model. The website button does not use a binding. Instead, when tapped, it
 * reads AdInfo.UrlAlt straight from the model, so the link always matches whatever ad info the
 * model holds at that moment. The back button pops the page.
 */
using System;
using System.Diagnostics;

using Microsoft.AppCenter.Crashes;

using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;

using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.Templates.Inputs;
using SOLRANEX.Forms.MVVM.Pages;

using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    internal class BuyOnlinePage : ExPage
    {
        TopBar _TopBar;
        StackLayout _Layout;
        ExLabel _Description;
        ExLabel _Disclaimer;
        ExButton _LetsPlayButton;
        ExButton _GoToWebsite;
        ImageAd _Ad;

        public BuyOnlinePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // The website button's handler casts BindingContext back to this type, so replacing it
            // with another type makes that cast throw; the handler's catch then records the error.
            BindingContext = new BuyOnlinePageViewModel();

            BackgroundColor = AppConfig.MenuBackgroundColor;

            _Layout = new StackLayout
            {
                Padding = AppConfig.DefaultPadding
            };

            _TopBar = new TopBar()
            {
                Alignment = TextAlignment.Start,
                Title = "Buy Online ",
                BtnText = AppConfig.BackButtonText,
                HeightRequest = 60,
                Command = new Command(async () => {
                    await this.Navigation.PopAsync();
                })
            };

            _Description = new ExLabel()
            {
                FontFamily = "Tahoma",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Play Instants, Keno, Big Jackpot Games and more for the chance to win cash instantly at play-online.example.",
                TextColor = AppConfig.MenuTextColor
            };

            _Disclaimer = new ExLabel()
            {
                FontFamily = "Tahoma",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "You will be redirected to Ixtavan Lottery’s Mobile Website.",
                TextColor = AppConfig.MenuTextColor
            };

			_LetsPlayButton = new ExButton
			{
				Text = " Let's Play ",
				FontFamily = "Tahoma",
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				CornerRadius = 0,
				BackgroundColor = Color.FromHex("#FFD51D"),
				TextColor = Color.FromHex("#3F3F3F"),
				FontAttributes = FontAttributes.Bold
			};

			_LetsPlayButton.SetBinding(Button.CommandProperty, "LetsPlayCommand");

            _Ad = new ImageAd()
            {
                IndicatorColor = AppConfig.TopBarColor,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Start
            };

            // The same AdInfo object supplies the ad image through this binding and the link the
            // website button opens through UrlAlt.
            _Ad.SetBinding(ImageAd.SourceProperty, "AdInfo");
            _Ad.SetBinding(ImageAd.IsLoadingProperty, "IsAdLoading");
            _Ad.SetBinding(ImageAd.CommandProperty, "AdClickCommand");

            _Layout.Children.Add(_TopBar);
            _Layout.Children.Add(_Description);
            _Layout.Children.Add(_Ad);

			// EndAndExpand lets this button take the leftover vertical space below the ad and sit
			// at its bottom edge.
			_GoToWebsite = new ExButton {
				Text = " Let's Play ",
				FontFamily = "Tahoma",
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				CornerRadius = 0,
				BackgroundColor = Color.FromHex("#FFD51D"),
				TextColor = Color.FromHex("#3F3F3F"),
				FontAttributes = FontAttributes.Bold,
				Command = new Command(() => {

					// Disabled at the start of the handler and re-enabled at its end. Because the
					// catch absorbs any error, the button is enabled again whether or not the link
					// opened.
					_GoToWebsite.IsEnabled = false;

					try
					{
						// A null AdInfo, a null UrlAlt or a string that is not an absolute URI
						// throws here or in the Uri constructor. Control then jumps to the catch
						// and nothing opens.
						var url = ((BuyOnlinePageViewModel)this.BindingContext).AdInfo.UrlAlt;
						Debug.WriteLine(url);

						Device.OpenUri(new Uri(url));
					}
					catch (Exception e)
					{
						// Reports the handled exception to App Center Crashes instead of letting
						// it bring down the app.
						Crashes.TrackError(e);
					}

					_GoToWebsite.IsEnabled = true;
				}),
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			_Layout.Children.Add(_GoToWebsite);

            var disclaimer = new ExLabel()
            {
                FontFamily = "Tahoma",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "You will be redirected to Renteno Lottery’s Mobile Website.",
                TextColor = AppConfig.TextColor
            };

            // Added after the button, so the note appears below it.
            _Layout.Children.Add(disclaimer);

            Content = _Layout;
        }
    }
}
