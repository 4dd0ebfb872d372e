/*
 * Drives a page that hosts a web-based game: it builds the game page URL into Source, fetches a
 * game from IGamesService, and starts it through GameRequester, which also carries pause, resume,
 * back and script calls to the page. Starting needs two things that can arrive in either order, a
 * fetched game in Current and the engine-ready message from the page, so both events refresh the
 * start command and whichever comes second launches the game. Messages from the page's script
 * arrive through RecievedCommand and Recieved dispatches them by action name to next or fun games,
 * replays, progress updates, popups, settings and navigation away. The view lifecycle pauses the
 * game on disappearing and either refetches or resumes it on appearing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLRANEX.App.Shared.Pages;
using SOLRANEX.App.Shared.Data;
using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Api;
using SOLRANEX.Core.Services.Caching;
using SOLRANEX.Core.Services.Game;
using SOLRANEX.Core.Services.Game.InteractiveGames;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Data;
using SOLRANEX.Forms.MVVM.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using JavascriptResponse = SOLRANEX.Forms.Data.JavascriptResponse;
using WebNavigatedEventArgs = SOLRANEX.Forms.Data.Web.WebNavigatedEventArgs;

namespace SOLRANEX.App.Shared.ViewModels
{
	public class GameViewModel : NavigationAwareViewModel
	{
		#region Fields

		/// <summary>
		/// Set only by the onGameEngineReady message; one half of the start condition.
		/// </summary>
		private bool _IsUIReady;
		private Command _BackCommand;
		/// <summary>
		/// The game being shown; null means none is loaded, which is also the only state in which
		/// FetchCommand can run.
		/// </summary>
		private InteractiveGame _Current;
		private Command _FetchCommand;
		/// <summary>
		/// Zero makes _FetchGame request a fresh fun game; any other value, such as the oldest
		/// unplayed id set by Previous, is replayed.
		/// </summary>
		private int _GameId;
		/// <summary>
		/// Set after the page reports onGameUIReady and cleared when the view disappears;
		/// OnViewAppearing reads it to choose between fetching and resuming.
		/// </summary>
		private bool _GameStarted;
		private GameRequester _GameRequester;
		private Command<WebNavigatedEventArgs> _NavigatedCommand;
		private Command _NextCommand;
		private Command _PreviousCommand;
		private Command<JavascriptResponse> _RecievedCommand;
		private Command<string> _ShowMessageCommand;
		private Command _StartCommand;
		private string _Source;
		private Command<UpdateArgs> _UpdateCommand;
		/// <summary>
		/// Button labels from the latest showMessage request, kept so a clicked label can be mapped
		/// back to its index.
		/// </summary>
		private List<string> _MessageButtonsLabels;
		private bool _GameFetched = false;


		#endregion

		#region Constructor

		/// <summary>
		/// The next, start, update and previous commands are built here because _FetchGame and
		/// Recieved call them directly; the rest are created lazily on first use.
		/// </summary>
		public GameViewModel(int gameId = 0)
		{
			_GameId = gameId;
			_GameStarted = false;
			_IsUIReady = false;
			_NextCommand = new Command(async () => await _ExecuteNextCommand());
			// Start is gated by _CanExecuteStartGame, so ChangeCanExecute has to be called
			// whenever Current or _IsUIReady changes.
			_StartCommand = new Command(_ExecuteStartGame, _CanExecuteStartGame);
			_UpdateCommand = new Command<UpdateArgs>(async obj => await _ExecuteUpdateGame(obj));
			GameRequester = new GameRequester();
			_PreviousCommand = new Command(async () => await Previous());
		}

		#endregion

		#region Properties

		public Command BackCommand => _BackCommand ?? (_BackCommand = new Command(ExecuteBackCommand));

		public InteractiveGame Current
		{
			get => _Current;
			set => SetProperty(ref _Current, value);
		}

		public Command FetchCommand
		{
			// Runnable only while Current is null, so a loaded game must be cleared before another
			// can be fetched.
			get => _FetchCommand ?? (_FetchCommand = new Command(async () => await _FetchGame(), () => Current == null));
		}

		public GameRequester GameRequester
		{
			get => _GameRequester;
			set => SetProperty(ref _GameRequester, value);
		}

		/// <summary>
		/// Only a failed navigation has an effect: Navigated then pops the page.
		/// </summary>
		public Command<WebNavigatedEventArgs> NavigatedCommand => _NavigatedCommand ?? (_NavigatedCommand = new Command<WebNavigatedEventArgs>(e => Navigated(e.Result == WebNavigationResult.Success)));

		public Command<JavascriptResponse> RecievedCommand => _RecievedCommand ?? (_RecievedCommand = new Command<JavascriptResponse>(Recieved));

		public Command<string> ShowMessageCommand => _ShowMessageCommand ?? (_ShowMessageCommand = new Command<string>(MessagePageButtonClicked));

		public string Source
		{
			get { return _Source; }
			// Passes _SourcePropertyChanged to SetProperty, which sets IsLoading so loading shows
			// until onGameUIReady or OnViewAppearing clears it.
			set { SetProperty(ref _Source, value, _SourcePropertyChanged); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Chooses a fun game when _GameId is zero and a replay otherwise, stores the result in
		/// Current and tries to start it; on failure it shows an alert and leaves the page.
		/// </summary>
		private async Task _FetchGame()
		{
			var service = Resolver.Resolve<IGamesService>();
			ApiResult<InteractiveGame> result = null;
			if (_GameId == 0)
			{
				result = await service.GetFunGame("wildtime", new List<string>() { "343" });
			}
			else
			{
				result = await service.Replay("wildtime", _GameId);
			}
			if (result.Success && result.Data != null)
			{
				Current = result.Data;
				// The start goes ahead only if the engine has already reported ready; otherwise
				// onGameEngineReady starts it later.
				_StartCommand.ChangeCanExecute();
				if (_StartCommand != null)
				{
					if (_StartCommand.CanExecute(Current))
					{
						_StartCommand.Execute(Current);
					}
				}
			}
			else
			{
				// A generic error is shown unless the server sent messages, in which case the
				// first message's type and text are used.
				string type = "Error";
				string message = "We are currently having difficulty connecting to the server. Please try again soon.";
				if (result.Messages.Count > 0)
				{
					type = result.Messages[0].Type;
					message = result.Messages[0].Message;
				}
				try
				{
					SOLRANEXApplication.DisplayAlert(type, message, "Close");
					await Navigation.PopAsync(true);
				}
				catch (Exception ex)
				{
					SOLRANEXApplication.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Asks the service for the game after Current; a following game is started, no following
		/// game offers a fun game, and failure closes the page.
		/// </summary>
		private async Task _ExecuteNextCommand()
		{
			var response = await Resolver.Resolve<IGamesService>().Next("wildtime", Current.Id, null);
			if (response.Success && response.Data != null)
			{
				Current = response.Data.Next;
				if (Current != null)
				{
					if (_StartCommand != null)
					{
						if (_StartCommand.CanExecute(Current))
						{
							_StartCommand.Execute(Current);
							// Returning here skips the pop at the end of the method.
							return;
						}
					}
				}
				else
				{
					// No following game exists, so the user chooses between a fun game and
					// leaving.
					Device.BeginInvokeOnMainThread(async () =>
					{
						try
						{
							bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("New Game", "There are no more unplayed games in your account history. Would you like to play a fun game?", "Yes", "No");
							if(answer)
							{
								_GameId = 0;
								// Current is already null at this point, so FetchCommand can run
								// and, with _GameId at zero, loads a fun game.
								if(FetchCommand != null)
								{
									if(FetchCommand.CanExecute(null))
									{
										FetchCommand.Execute(null);
									}
								}
							}
							else
							{
								await Navigation.PopAsync(true);
							}
						}
						catch (Exception ex)
						{
							SOLRANEXApplication.LogException(ex);
						}
					});
					return;
				}
			}
			else
			{
				Debug.WriteLine("Failure");
			}
			// Reached on a failed request or when a following game exists but the start command
			// refuses it; in both cases the page is closed.
			try
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Navigation.PopAsync(true);
				});
			}
			catch (Exception ex)
			{
				SOLRANEXApplication.LogException(ex);
			}
		}

		private void _SourcePropertyChanged()
		{
			IsLoading = true;
		}

		private bool _CanExecuteStartGame()
		{
			return Current != null && _IsUIReady;
		}

		private void _ExecuteStartGame()
		{
			GameRequester.Start(Current);
		}

		/// <summary>
		/// Reports game progress to the service; failures are logged and not passed on.
		/// </summary>
		private async Task _ExecuteUpdateGame(UpdateArgs args)
		{
			try
			{
				await Resolver.Resolve<IGamesService>().UpdateGame(args.Plugin, args.GameID, args.Skipped, args.End);
			}
			catch (Exception ex)
			{
				SOLRANEXApplication.LogException(ex);
			}
		}

		/// <summary>
		/// While the game is still loading the page is popped directly; once loaded, back is handed
		/// to the game through GameRequester.
		/// </summary>
		protected void ExecuteBackCommand()
		{
			if (IsLoading)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Navigation.PopAsync(true);
				});
				return;
			}
			GameRequester.Back();
		}
		private async void Navigated(bool status)
		{
			if (!status)
			{
				await Navigation.PopAsync(true);
			}
		}

		/// <summary>
		/// Closes the popup and tells the game which button was chosen by position; with labels Yes
		/// and No, clicking No evaluates menuButtonPressed(1), and a label not in the list gives
		/// -1.
		/// </summary>
		private async void MessagePageButtonClicked(string obj)
		{
			Debug.WriteLine(obj);
			await PopupNavigation.Instance.PopAsync(true);
			int btnLabelPosition = _MessageButtonsLabels.IndexOf(obj);
			GameRequester.Eval("menuButtonPressed(" + btnLabelPosition + ")");
		}

		/// <summary>
		/// Dispatches script messages by Action; work that touches navigation or pages is
		/// marshalled to the main thread.
		/// </summary>
		private void Recieved(JavascriptResponse response)
		{
			switch (response.Action)
			{
				case "onGameEngineReady":
					// If the game was fetched first, this is the second condition and the game
					// starts here.
					_IsUIReady = true;
					_StartCommand.ChangeCanExecute();
					if (_StartCommand != null)
					{
						if (_StartCommand.CanExecute(Current))
						{
							_StartCommand.Execute(Current);
						}
					}
					break;
				case "onGameError":
					Device.BeginInvokeOnMainThread(async () =>
					{
						await Navigation.PopAsync(true);
						Debug.WriteLine(response.Data.ToString());
						await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", response.Message, "Close");
					});
					break;
				case "onGameExit":
					Device.BeginInvokeOnMainThread(async () =>
					{
						GameRequester.Pause();
						await Navigation.PopAsync(true);
					});
					break;
				case "onExitAndTicketEntry":
					// Places the code-entry page beneath the current top page and pops, so the
					// user lands on it; if the main page is not a NavigationPage nothing happens
					// after the pause.
					Device.BeginInvokeOnMainThread(async () =>
					{
						GameRequester.Pause();
						NavigationPage gameNavPage;
						if (Xamarin.Forms.Application.Current.MainPage is NavigationPage)
						{
							gameNavPage = Xamarin.Forms.Application.Current.MainPage as NavigationPage;
						}
						else
						{
							Debug.WriteLine("MAIN PAGE ISN'T A NavPage?");
							return;
						}
						Navigation.InsertPageBefore(new EnterCodesPage(), gameNavPage.CurrentPage);
						await Navigation.PopAsync(true);
					});
					break;
				case "onGameAccountHistory":
					Device.BeginInvokeOnMainThread(async () =>
					{
						GameRequester.Pause();

						NavigationPage gameNavPage;
						if (Xamarin.Forms.Application.Current.MainPage is NavigationPage)
						{
							gameNavPage = Xamarin.Forms.Application.Current.MainPage as NavigationPage;
						}
						else
						{
							Debug.WriteLine("MAIN PAGE ISN'T A NavPage?");
							return;
						}
						Navigation.InsertPageBefore(new AccountHistoryPage(), gameNavPage.CurrentPage);
						await Navigation.PopAsync(true);
					});
					break;
				case "onGameUIReady":
					Device.BeginInvokeOnMainThread(async () =>
					{
						// Keeps the loading view up for another half second before revealing the
						// game and marking it started.
						await Task.Delay(500);
						IsLoading = false;
						_GameStarted = true;
					});
					break;
				// name selects content pages, analytics or game commands, and func selects the
				// item within each.
				case "send":
					if (response.Data == null)
					{
						break;
					}
					var name = response.Data["name"].ToString();
					var func = response.Data["func"].ToString();
					if (name == "content")
					{
						string data = "";
						string label = "";
                        // Maps func to a content path and title; an unknown func leaves both empty
                        // and nothing is shown.
                        switch (func) {
                            case "how-to":
								data = $"mcontent.html?a=how_to_play_1&p=1";
								label = "How To Play";
								break;
							case "prize":
								data = $"mcontent.html?a=prizes_1&p=1";
								label = "Prize Table";
								break;
							case "rules":
								data = $"mcontent.html?a=rules_1&p=1";
								label = "Rules";
								break;
							case "learn_more":
								data = "learn_more";
								label = "learn_more";
								break;
                        }

						if(data != "" && label != "" && data != "learn_more")
						{
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                SOLRANEXApplication.PageView(label);
                                var remotePage = new RemoteContentPage(label, data);
                                await Navigation.PushAsync(remotePage, true);
                            });
                            return;
						}
						else if(data == "learn_more")
						{
							Device.BeginInvokeOnMainThread(async () =>
							{
								await Launcher.TryOpenAsync("https://www.instant-games.example/games/343-millionaire-wild-time");
							});
                        }
						// The return ends the whole method, so the game-command handling below is
						// skipped for content requests.
						return;
					}
					if (name == "trackEvent")
					{
						// The event is named by func, with info sent as properties only when
						// present.
						string eventName = response.Data["func"].ToObject<string>();
						Dictionary<string, string> infoData = response.Data["info"] != null ? response.Data["info"].ToObject<Dictionary<string, string>>() : null;
                        if (infoData == null)
                        {
                            SOLRANEXApplication.TrackEvent(eventName);
							break;
						}
                        SOLRANEXApplication.TrackEvent(eventName, infoData);
						break;
					}
					// Any other name is a game command: info is read as UpdateArgs before func
					// picks fun, next or update, and an unknown func does nothing.
					var info = response.Data["info"].ToObject<UpdateArgs>();
					switch (func)
					{
						case "fun":
							_GameId = 0;
							// The loaded game is let go so that the fetch may run.
							Current = null;
							if(FetchCommand != null)
							{
								if (FetchCommand.CanExecute(null))
								{
									FetchCommand.Execute(null);
									break;
								}
							}
							break;
						case "next":
							if (_NextCommand != null)
							{
								if (_NextCommand.CanExecute(null))
								{
									_NextCommand.Execute(null);
									break;
								}
							}
							break;
						case "update":
							if (_UpdateCommand != null)
							{
								if (_UpdateCommand.CanExecute(info))
								{
									_UpdateCommand.Execute(info);
									break;
								}
							}
							break;
					}
					break;
				case "showMessage":
					var title = response.Data["title"].ToString();
					var msg = response.Data["message"].ToString();
					// Stored in the field so MessagePageButtonClicked can find the index of the
					// clicked label later.
					_MessageButtonsLabels = response.Data["buttonLabels"].ToObject<List<string>>();
					Device.BeginInvokeOnMainThread(async () =>
					{
						var messagePage = new ShowMessagePage(title, msg, _MessageButtonsLabels, ShowMessageCommand);
						await PopupNavigation.Instance.PushAsync(messagePage, true);
					});
					break;
				case "updateSettings":
					var settings = Resolver.Resolve<ICachingService>();
					// A value of "1" means on; any other value turns the setting off.
					bool music = response.Data["music"].ToString() == "1" ? true : false;
					bool effect = response.Data["effects"].ToString() == "1" ? true : false;
					// Analytics fire only when the value actually changes compared with the cached
					// setting, which is on when nothing is cached.
					if(settings.Get<bool>("MusicToggle", true) != music)
                    {
						string eventName = $"Music Toggle";
						Dictionary<string, string> data = new Dictionary<string, string>
						{
							{ "Toggled", music ? "On" : "Off" }
						};
						SOLRANEXApplication.TrackEvent(eventName, data);
					}
					if(settings.Get<bool>("SfxToggle", true) != effect)
                    {
						string eventName = $"Sfx Toggle";
						Dictionary<string, string> data = new Dictionary<string, string>
						{
							{ "Toggled", effect ? "On" : "Off" }
						};
						SOLRANEXApplication.TrackEvent(eventName, data);
					}
					// Caching the new values makes _GetPageUrl pass them on the next page load.
					settings.Set("MusicToggle", music);
					settings.Set("SfxToggle", effect);
					var musicOn = settings.Get<bool>("MusicToggle", false);
					App.Instance.SetBackgroundMusic(music);
					break;
				case "onGameNextPlay":
					// Reloads the page and replays the oldest unplayed game through Previous.
					if(_PreviousCommand != null)
                    {
						if (_PreviousCommand.CanExecute(null))
						{
							_PreviousCommand.Execute(null);
						}
                    }
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Appends the cached toggles as flags, so music on and effects off gives the base URL
		/// followed by &amp;music=1&amp;sound=0.
		/// </summary>
		private string _GetPageUrl()
		{
			var settings = Resolver.Resolve<ICachingService>();
			// Both toggles default to on here, as in updateSettings.
			var music = settings.Get<bool>("MusicToggle", true) ? '1' : '0';
			var sound = settings.Get<bool>("SfxToggle", true) ? '1' : '0';
			return AppConfig.RemotePageGameURL + "&music=" + music + "&sound=" + sound;
		}

		#endregion

		#region NavigationAware overrides

		public override void OnViewAppearing()
		{
			Source = _GetPageUrl();
            // Because _GameStarted is cleared on each disappearance, this fetches only while no
            // game is loaded; otherwise the existing game is resumed and loading cleared.
            if (!_GameStarted && FetchCommand != null && FetchCommand.CanExecute(null))
            {
				FetchCommand.Execute(null);
			} else
			{
				IsLoading = false;
				GameRequester.UnPause();
			}
			base.OnViewAppearing();
		}

		public override void OnViewDisappearing()
		{
			base.OnViewDisappearing();
			// Clearing the flag makes the next appearance reload the source and decide again
			// between fetch and resume.
			_GameStarted = false;
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				GameRequester.Pause();
			});
		}

		#endregion
		/// <summary>
		/// Looks up unplayed games, points _GameId at the oldest, reloads the page and fetches that
		/// game as a replay; on failure the game is paused and the page closed.
		/// </summary>
		private async Task Previous()
		{
			IsLoading = true;
			var response = await Resolver.Resolve<IGamesService>().Unplayed("wildtime");
			if (response.Success)
			{
				var meta = response.Data as UnplayedGames;
				_GameId = meta.Oldest;
				_GameFetched = true;
				Source = _GetPageUrl();
				_GameStarted = false;
				if (!_GameStarted)
				{
					if (FetchCommand != null)
					{
						// FetchCommand is executed directly here, without the CanExecute check
						// used elsewhere.
						FetchCommand.Execute(null);
					}
				}
			}
			else
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					GameRequester.Pause();
					await Navigation.PopAsync(true);
				});
			}
			// Loading stays on for one more second before it is cleared, in both the success and
			// failure paths.
			await Task.Delay(1000);
			IsLoading = false;
		}
	}
}
