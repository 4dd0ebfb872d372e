/*
 * Displays a tappable ad banner over a grid cell shared with a loading indicator. Setting Source
 * turns the ad's image address into an image for the inner ExImage and makes the ad itself that
 * image's tap parameter. The image's Command is bound to this view's Command, so a tap hands the
 * current ad to whatever command the page supplies. Aspect and IndicatorColor are plain
 * pass-through properties that write the inner controls directly and cannot be bound.
 */
using System;
using System.Windows.Input;
using SOLRANEX.Core.Services.Utilities;
using SOLRANEX.Forms.Controls;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Views
{
    /// <summary>
    /// Shows an ad's image (Source is the AdInfo) with an indicator while IsLoading; a tap runs
    /// Command with the AdInfo.
    /// </summary>
    public class ImageAd : ContentView
    {
        #region BindableProperties
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(AdInfo), typeof(ImageAd), default(AdInfo),
            propertyChanged: (bindable, oldValue, newValue) => ((ImageAd)bindable)._OnSourceChanged((AdInfo)newValue));

        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(
            nameof(IsLoading), typeof(bool), typeof(ImageAd), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ImageAd)bindable)._Indicator.IsRunning = ((ImageAd)bindable)._Indicator.IsVisible = (bool)newValue);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(ImageAd), default(ICommand));
        #endregion

        #region Fields
        private ExImage _Image;
        private ActivityIndicator _Indicator;
        #endregion

        public ImageAd()
        {
            _Image = new ExImage();
            // The binding's source is this view rather than the binding context, so the image's
            // tap always uses the Command set on the ImageAd.
            _Image.SetBinding(ExImage.CommandProperty, new Binding(nameof(Command), source: this));
            _Indicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, IsVisible = false, VerticalOptions = LayoutOptions.Center };
            Content = new Grid { Children = { _Image, _Indicator } };
        }

        #region Properties
        public Aspect Aspect
        {
            get { return _Image.Aspect; }
            set { _Image.Aspect = value; }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Color IndicatorColor
        {
            get { return _Indicator.Color; }
            set { _Indicator.Color = value; }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public AdInfo Source
        {
            get { return (AdInfo)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        #endregion

        /// <summary>
        /// Shows the ad's image (none when the ad or its image URL is missing) and makes the ad
        /// the tap's parameter.
        /// </summary>
        private void _OnSourceChanged(AdInfo ad)
        {
            Uri uri;
            // Only an absolute URI is accepted; an ad whose Image is null, empty or relative
            // clears the image rather than throwing.
            _Image.Source = ad != null && Uri.TryCreate(ad.Image, UriKind.Absolute, out uri) ? ImageSource.FromUri(uri) : null;
            _Image.CommandParameter = ad;
        }
    }
}
