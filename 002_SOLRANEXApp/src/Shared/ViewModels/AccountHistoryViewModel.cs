using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Views.CellTemplates;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Game;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms.MVVM.ViewModels;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.ViewModels
{
    /// <summary>
    /// Account History: the signed-in player's played games, loaded each time the page appears.
    /// Command opens the coupons page ("history") or a row's coupon.
    /// </summary>
    class AccountHistoryViewModel : ViewModel
    {
        #region Fields

        private Command _Command;
        private string _HistoryNotice;
        private DataTemplate _ItemTemplate;

        #endregion

        #region Properties

        public Command Command => _Command ?? (_Command = new Command(async obj => await ExecuteCommand(obj), obj => !IsBusy));

        /// <summary>
        /// Shown by the list while it has no rows.
        /// </summary>
        public string EmptyContent => "No games played yet.";

        public ObservableCollection<GameHistoryItem> History { get; } = new ObservableCollection<GameHistoryItem>();

        /// <summary>
        /// The portal's notice (set when the player has no history yet), or a network error.
        /// </summary>
        public string HistoryNotice
        {
            get => _HistoryNotice;
            set => SetProperty(ref _HistoryNotice, value, nameof(HistoryNotice), () => OnPropertyChanged(nameof(IsVisibleHistoryNotice)));
        }

        public bool IsVisibleHistoryNotice => !string.IsNullOrEmpty(HistoryNotice);

        public DataTemplate ItemTemplate => _ItemTemplate ?? (_ItemTemplate = new DataTemplate(() => new HistoryItemCellTemplate(Command)));

        #endregion

        #region Methods

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (IsLoading) return;

            IsLoading = true;
            var result = await Resolver.Resolve<IGamesService>().History("wildtime");
            History.Clear();
            if (result != null && result.Success && result.Data != null)
            {
                foreach (var item in result.Data.Items)
                {
                    History.Add(item);
                }
                HistoryNotice = result.Data.Notice;
            }
            else
            {
                HistoryNotice = "We are unable to retrieve your account history. Please try again later.";
            }
            IsLoading = false;
        }

        /// <summary>
        /// "history" pushes the portal's coupons page of the player; a row with a coupon shows
        /// that coupon in CouponPage.
        /// </summary>
        private async Task ExecuteCommand(object obj)
        {
            IsBusy = true;
            Command.ChangeCanExecute();
            if (obj as string == "history")
            {
                var user = Resolver.Resolve<IUserService>()?.CurrentUser;
                await Navigation.PushAsync(new RemoteCouponContentPage("Coupons", "mcoupons.html?u=" + user?.Id, true));
            }
            else if (obj is GameHistoryItem item && item.Coupon != null)
            {
                await PopupNavigation.Instance.PushAsync(new CouponPage { BindingContext = item.Coupon });
            }
            IsBusy = false;
            Command.ChangeCanExecute();
        }

        #endregion
    }
}
