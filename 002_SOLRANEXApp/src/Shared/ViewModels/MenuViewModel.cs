/*
 * Backs a menu page with a logout command and a navigation command, both disabled while IsBusy is
 * set. Navigation targets come either as a key and value pair for a remote content page or as a
 * name for a fixed page; when the app's main page is a NavigationPage the target is inserted
 * beneath the current top page and the menu is popped, so the target replaces the menu, and
 * otherwise it is pushed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.User;
using SOLRANEX.Forms;
using SOLRANEX.Forms.MVVM.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.ViewModels
{
	class MenuViewModel : AuthenticatedViewModel
	{
		#region Fields

		private Command _LogoutCommand;
		private Command _NavigationCommand;

		#endregion

		#region Properties

		public Command LogoutCommand => _LogoutCommand ?? (_LogoutCommand = new Command(async obj => await ExecuteLogoutCommand(obj), obj => !IsBusy));

		public Command NavigationCommand => _NavigationCommand ?? (_NavigationCommand = new Command(async obj => await ExecuteNavigationCommand(obj), obj => !IsBusy));

		#endregion

		#region Methods

		private async Task ExecuteLogoutCommand(object obj)
		{
			// Logout does nothing while App.Instance.IsExpired is set.
			if (!App.Instance.IsExpired)
			{
				IsBusy = true;
				IsLoading = true;
				NavigationCommand.ChangeCanExecute();
				LogoutCommand.ChangeCanExecute();
				var service = Resolver.Resolve<IUserService>();
				// Without a resolved service the page stays open, but the busy state is still
				// cleared and the logout alert still shown.
				if (service != null)
				{
					await service.UnAuthenticate(true);
					await Task.Delay(500);
					await Navigation.PopAsync(true);
				}
				IsBusy = false;
				IsLoading = false;
				LogoutCommand.ChangeCanExecute();
				NavigationCommand.ChangeCanExecute();
				SOLRANEXApplication.TrackEvent("Logout", new Dictionary<string, string> { { "Page", "MenuPage" } });
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Logout", "You have been logged out.", "Ok");
			}
		}

		private async Task ExecuteNavigationCommand(object obj)
		{
			// A null parameter returns before the busy state is touched.
			if (obj == null) return;
			IsBusy = true;
			LogoutCommand.ChangeCanExecute();
			NavigationCommand.ChangeCanExecute();
			NavigationPage gameNavPage = null;
			if(Xamarin.Forms.Application.Current.MainPage is NavigationPage)
			{
				gameNavPage = Xamarin.Forms.Application.Current.MainPage as NavigationPage;
			}
			if(obj is KeyValuePair<string, string>)
			{
				KeyValuePair<string, string> kvp = (KeyValuePair<string, string>)obj;
				// The key serves as the page name for tracking and, with the value, builds the
				// remote content page.
				var remotePage = new RemoteContentPage(kvp.Key, kvp.Value);
				TrackContentPage(kvp.Key);
				if(gameNavPage != null)
                {
					Navigation.InsertPageBefore(remotePage, gameNavPage.CurrentPage);
					await Navigation.PopAsync(true);
				} else
                {
					await Navigation.PushAsync(remotePage, true);
				}
			}
			else if (obj is string)
			{
				switch (obj as string)
				{
					case "AccountHistory":

						// No account history is opened while App.Instance.IsExpired is set.
						if (App.Instance.IsExpired) break;
						SOLRANEXApplication.PageView("Account History");
						SOLRANEXApplication.TrackEvent("ACCOUNT_HISTORY");
						if (gameNavPage != null)
						{
							Navigation.InsertPageBefore(new AccountHistoryPage(), gameNavPage.CurrentPage);
							await Navigation.PopAsync(true);
						}
						else
						{
							await Navigation.PushAsync(new AccountHistoryPage(), true);
						}

						break;
					case "Back":
						await Navigation.PopAsync(true);
						break;
					case "Feedback":
						SOLRANEXApplication.PageView("Feedback");
						if (gameNavPage != null)
                        {
							Navigation.InsertPageBefore(new FeedbackPage(), gameNavPage.CurrentPage);
							await Navigation.PopAsync(true);
						}
                        else
                        {
							await Navigation.PushAsync(new FeedbackPage(), true);
						}
						break;
					default:
						break;
				}
			}
			// Waits half a second after navigation before re-enabling both commands, so quick
			// repeated taps are still refused.
			await Task.Delay(500);
			IsBusy = false;
			LogoutCommand.ChangeCanExecute();
			NavigationCommand.ChangeCanExecute();
		}

		private void TrackContentPage(string pageName)
		{
			SOLRANEXApplication.TrackEvent("ContentPage", new Dictionary<string, string>
			{
				{ "Page", "MenuPage" },
				{ "Pagename", pageName }
			});
		}

		#endregion
	}
}
