using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Utilities;
using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.ViewModels
{
    /// <summary>
    /// Buy Online screen: loads the "General" ad when the page appears; a tap on the ad opens its
    /// Url and Let's Play opens its UrlAlt.
    /// </summary>
    class BuyOnlinePageViewModel : ViewModel
    {
        #region Fields

        private Command _AdClickCommand;
        private AdInfo _AdInfo;
        private bool _IsAdLoading;
        private Command _LetsPlayCommand;

        #endregion

        #region Properties

        public Command AdClickCommand => _AdClickCommand ?? (_AdClickCommand = new Command(async obj => await _Open((obj as AdInfo)?.Url, "Buy Online Ad Click"), obj => !IsBusy));

        public AdInfo AdInfo
        {
            get => _AdInfo;
            set => SetProperty(ref _AdInfo, value);
        }

        public bool IsAdLoading
        {
            get => _IsAdLoading;
            set => SetProperty(ref _IsAdLoading, value);
        }

        public Command LetsPlayCommand => _LetsPlayCommand ?? (_LetsPlayCommand = new Command(async () => await _Open(AdInfo?.UrlAlt, "Lets Play"), () => !IsBusy));

        #endregion

        #region Methods

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            if (AdInfo != null || IsAdLoading) return;
            IsAdLoading = true;
            var service = Resolver.Resolve<IUtilitiesService>();
            var result = service == null ? null : await service.Ad("General");
            // A failed load leaves no ad: the image stays empty and a tap does nothing.
            if (result != null)
            {
                AdInfo = result;
            }
            IsAdLoading = false;
        }

        /// <summary>
        /// Opens the URL and tracks it; the commands stay disabled for 500 ms so quick repeated
        /// taps open it once.
        /// </summary>
        private async Task _Open(string url, string eventName)
        {
            if (string.IsNullOrEmpty(url)) return;
            IsBusy = true;
            AdClickCommand.ChangeCanExecute();
            LetsPlayCommand.ChangeCanExecute();
            try
            {
                _ = Launcher.TryOpenAsync(url);
                SOLRANEXApplication.TrackEvent(eventName, new Dictionary<string, string> { { "Ad Name", AdInfo?.Name }, { "Page", "Buy Online" } });
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                SOLRANEXApplication.LogException(ex);
            }
            IsBusy = false;
            AdClickCommand.ChangeCanExecute();
            LetsPlayCommand.ChangeCanExecute();
        }

        #endregion
    }
}
