/*
 * Fetches a block of text by alias from the content service and exposes it for binding. Setting
 * Alias, or the view appearing, runs LoadCommand, but only while no load is running and
 * TextProperty is still empty. After a fetch stores content or the error message, later triggers
 * do nothing.
 */
using System;
using System.Threading.Tasks;

using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Content;
using SOLRANEX.Forms.MVVM.ViewModels;

using Xamarin.Forms;

namespace SOLRANEX.App.Shared.ViewModels {
    public class RichTextViewModel : ViewModel {
        #region Fields

        string _Alias;

        Command _LoadCommand;

        string _TextProperty;
        #endregion

        #region Properties

        public string Alias {
            get { return _Alias; }
            set { SetProperty(ref _Alias, value, nameof(Alias), _OnAliasChanged); }
        }

        public Command LoadCommand {
            get { return _LoadCommand ?? (_LoadCommand = new Command(async obj => await _ExecuteLoad(obj), _CanExecuteLoad)); }
        }

        public string TextProperty {
            get { return _TextProperty; }
            set { SetProperty(ref _TextProperty, value, nameof(TextProperty)); }
        }
        #endregion

        #region Methods

        bool _CanExecuteLoad(object arg) {
            // The constructor sets TextProperty to an empty string, so the first load is allowed;
            // any non-empty content or the error message blocks further loads.
            return !IsBusy && string.IsNullOrEmpty(TextProperty);
        }

        async Task _ExecuteLoad(object obj) {
            IsBusy = true;
            IsLoading = true;

            // Refreshes CanExecute so bound controls see the busy state; the second call below
            // lets them see the result.
            LoadCommand.ChangeCanExecute();

            var result = await Resolver.Resolve<IContentService>().Fetch(_Alias);

            if (result != null) {
                TextProperty = result.Content;
            } else {
                // A null result stores this message, which also counts as loaded text and stops
                // retries through the command.
                TextProperty = "A network error connection has occurred.\n\nPlease try again.";
            }

            IsBusy = false;
            IsLoading = false;

            LoadCommand.ChangeCanExecute();
        }

        void _OnAliasChanged() {
            if (LoadCommand != null && LoadCommand.CanExecute(null)) {
                LoadCommand.Execute(null);
            }
        }

        public override void OnViewAppearing() {
            base.OnViewAppearing();

            if (LoadCommand != null && LoadCommand.CanExecute(null)) {
                LoadCommand.Execute(null);
            }
        }
        #endregion

        #region Constructors

        public RichTextViewModel() {
            TextProperty = string.Empty;
        }
        #endregion
    }
}
