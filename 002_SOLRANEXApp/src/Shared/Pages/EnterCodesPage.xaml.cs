/*
 * Builds a screen where the user types a three-character game number and a ten-character entry
 * code, then submits them or starts a game through commands on an EnterCodeViewModel set as the
 * page's binding context. Entry text, enabled state, background colour, error borders,
 * play-section visibility and the loading overlay all follow view-model properties through
 * bindings, and the page itself only handles input events. Each text or focus change on either
 * entry recalculates whether Play and Submit are enabled, and the text handlers also upper-case
 * the input and trim it to its length limit. The form sits in a scroll view inside a loading view,
 * which becomes the page content.
 */
using System;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.MVVM.Pages;
using Xamarin.Forms;
using Image = Xamarin.Forms.Image;
using SOLRANEX.App.Shared.Views;
using FormsApplication = SOLRANEX.Forms.SOLRANEXApplication;

namespace SOLRANEX.App.Shared.Pages
{
	public class EnterCodesPage : DropdownPage
	{
		/// <summary>
		/// Shared width request for the Play Game and Submit buttons, so the two line up when both
		/// are shown.
		/// </summary>
		private const double ButtonWidth = 125;

		private static readonly Color HyperlinkColor = Color.FromHex("0077CC");

	    private StackLayout _ButtonGroup;
	    private ExEntry _EightDigitCodeEntry;
	    private Label _EightDigitCodeLabel;
	    private StackLayout _FormLayout;
	    private ExEntry _GameNumberEntry;
	    private Label _GameNumberLabel;
		private Label _GamesAvailable;
		private RelativeLayout _Layout;
	    private LoadingView _LoadingView;
	    private ExButton _PlayNow;
	    private Grid _PlayNowGrid;
	    private ExButton _SubmitBtn;
	    private TopBar _TopBar;
	    private ExButton _ViewImageBtn;

        private Image _TicketImage;
        private Label _EntryCodetext1Label;
        private Hyperlink _EligibleGame;
        private Label _EntryCodetext2Label;

		public EnterCodesPage()
		{
			// The system navigation bar is hidden; the TopBar below supplies the back button
			// instead, sending "Back" through the view model's Command.
			NavigationPage.SetHasNavigationBar(this, false);
		    // Every SetBinding below resolves its path string against this view model, so a
		    // renamed view-model property silently breaks the matching binding.
		    BindingContext = new EnterCodeViewModel();
			BackgroundColor = AppConfig.BackgroundColor;

			_TopBar = new TopBar
			{
			    Alignment = TextAlignment.Start,
			    BtnText = AppConfig.BackButtonText,
			    HeightRequest = 60,
			    CommandParameter = "Back",
			    Title = "Enter Codes"
			};
			// The top bar, Play Game button and eligible-games hyperlink share one Command and are
			// told apart only by their CommandParameter ("Back", "Play", "EligibleGame"); Submit
			// uses the separate EntryCommand.
			_TopBar.SetBinding(TopBar.CommandProperty, "Command");

			_Layout = new RelativeLayout
			{
			    HorizontalOptions = LayoutOptions.FillAndExpand,
			    VerticalOptions = LayoutOptions.FillAndExpand
			};

			_GameNumberLabel = new Label
			{
			    Text = "Game Number:",
			    TextColor = AppConfig.TextColor,
			    FontAttributes = FontAttributes.Bold,
			    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
			    VerticalTextAlignment = TextAlignment.Center
			};

			_GameNumberEntry = new EntryWithBorder
			{
			    BackgroundColor = Color.White,
			    FormatMask = "###",
			    Keyboard = Keyboard.Numeric,
			    TextColor = AppConfig.TextColor,
			    Placeholder = "Game #",
			    ShouldReactToTextChanges = false,
			    BorderErrorColor = Color.Red
			};
			_GameNumberEntry.SetBinding(Entry.TextProperty, "GameNumber");
			// The two entries and the Submit button all bind IsEnabled to AccountIsUnlocked, so
			// one view-model flag controls both input and submission.
			_GameNumberEntry.SetBinding(IsEnabledProperty, "AccountIsUnlocked");
			_GameNumberEntry.SetBinding(BackgroundColorProperty, "BGColor");
			_GameNumberEntry.SetBinding(EntryWithBorder.IsBorderErrorVisibleProperty, "BorderGameError");

            _EightDigitCodeLabel = new Label
			{
			    Text = "Entry Code:",
			    TextColor = AppConfig.TextColor,
			    FontAttributes = FontAttributes.Bold,
			    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
			    VerticalTextAlignment = TextAlignment.Center
			};

			// The mask holds ten characters, matching the length of 10 that CheckSubmitFocus
			// requires and that _EntryTextChanged trims to.
			_EightDigitCodeEntry = new EntryWithBorder
			{
			    BackgroundColor = Color.White,
			    FormatMask = "CCCCCCCCCC",
			    Keyboard = Keyboard.Plain,
			    Placeholder = "Entry Code",
			    TextColor = AppConfig.TextColor,
			    ShouldReactToTextChanges = false,
			    BorderErrorColor = Color.Red
			};
			_EightDigitCodeEntry.SetBinding(Entry.TextProperty, "EntryCode");
			_EightDigitCodeEntry.SetBinding(EntryWithBorder.IsBorderErrorVisibleProperty, "BorderError");
			_EightDigitCodeEntry.SetBinding(IsEnabledProperty, "AccountIsUnlocked");
			_EightDigitCodeEntry.SetBinding(BackgroundColorProperty, "BGColor");

			// Focus and unfocus both route to _EntryFocused, so button states refresh when the
			// user moves between fields, not only while typing.
			_GameNumberEntry.Focused += _EntryFocused;
			_GameNumberEntry.Unfocused += _EntryFocused;
			_GameNumberEntry.TextChanged += _EntryTextChangedGameNumber;

			_EightDigitCodeEntry.Focused += _EntryFocused;
			_EightDigitCodeEntry.Unfocused += _EntryFocused;
			_EightDigitCodeEntry.TextChanged += _EntryTextChanged;

			// Starts hidden until PlayNowVisible says otherwise; row 0 holds the Play Game button
			// and row 1 the remaining-games text beneath it.
			_PlayNowGrid = new Grid
			{
			    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() },
			    IsVisible = false,
			    RowDefinitions = new RowDefinitionCollection { new RowDefinition(), new RowDefinition() }
			};
			_PlayNowGrid.SetBinding(IsVisibleProperty, "PlayNowVisible");

			_PlayNow = new ExButton
			{
			    CommandParameter = "Play",
			    HorizontalOptions = LayoutOptions.CenterAndExpand,
			    Style = AppConfig.ButtonStyle,
			    Text = " Play Game ",
			    WidthRequest = ButtonWidth
			};
			_PlayNow.SetBinding(Button.CommandProperty, "Command");

			_GamesAvailable = new Label { TextColor = AppConfig.TextColor, HorizontalOptions = LayoutOptions.CenterAndExpand };
			_GamesAvailable.SetBinding(Label.TextProperty, "PrizeGamesLeftText");

			_PlayNowGrid.Children.Add(_PlayNow, 0, 0);
			_PlayNowGrid.Children.Add(_GamesAvailable, 0, 1);

			var gdGrid = new Grid
			{
			    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() },
			    HorizontalOptions = LayoutOptions.CenterAndExpand,
				RowDefinitions = new RowDefinitionCollection { new RowDefinition() }
			};

			_SubmitBtn = new ExButton
			{
			    CommandParameter = "Submit",
			    HorizontalOptions = LayoutOptions.CenterAndExpand,
			    VerticalOptions = LayoutOptions.StartAndExpand,
			    Style = AppConfig.ButtonStyle,
			    Text = " Submit ",
			    IsEnabled = false,
			    WidthRequest = ButtonWidth
			};
			_SubmitBtn.SetBinding(Button.CommandProperty, "EntryCommand");
			_SubmitBtn.SetBinding(IsEnabledProperty, "AccountIsUnlocked");

			gdGrid.Children.Add(_SubmitBtn, 0, 0);

			_ViewImageBtn = new ExButton
			{
			    HorizontalOptions = LayoutOptions.CenterAndExpand,
			    Style = AppConfig.MenuButtonStyle,
			    Text = " View Ticket ",
			    Command = new Command(() =>
			                          {
			                              // Logs an analytics event and then opens the dropdown
			                              // area inherited from DropdownPage.
			                              FormsApplication.TrackEvent("View Sample Ticket");
			                              IsDropdownVisible = true;
			                          })
			};

			_ButtonGroup = new StackLayout
			{
			    Orientation = StackOrientation.Vertical,
			    HorizontalOptions = LayoutOptions.CenterAndExpand,
			    Children = { gdGrid, _PlayNowGrid }
			};

			var spacing = 4;
			// Column 0 is sized to the wider label and column 1 takes the remaining width, so both
			// entries stretch to the same right edge; rows are 4 units apart.
			var inputGrid = new Grid {
				RowSpacing = spacing,
				ColumnDefinitions = new ColumnDefinitionCollection{
					new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) },
					new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
				}
			};
			
			inputGrid.Children.Add(_GameNumberLabel, 0, 0);
			inputGrid.Children.Add(_GameNumberEntry, 1, 0);
			inputGrid.Children.Add(_EightDigitCodeLabel, 0, 1);
			inputGrid.Children.Add(_EightDigitCodeEntry, 1, 1);
			
			_EntryCodetext1Label = new Label { Text = "You must have a non-winning Wild Time " +
			                                          "Instant Ticket to Play for Prizes.", TextColor = AppConfig.TextColor, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };
			_EligibleGame = new Hyperlink
			{
				CommandParameter = "EligibleGame",
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "View Eligible Games"
			};
			_EligibleGame.SetBinding(Hyperlink.CommandProperty, "Command");
			_EntryCodetext2Label = new Label { Text = "Enter the Entry Code and 3-Digit Game Number on your ticket below." + 
			                                          " To prevent your account from being locked, please double check your entries " +
			                                          "for accuracy and confirm you are only entering non-winning tickets.", TextColor = AppConfig.TextColor, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };

			var textStack = new StackLayout{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					_EntryCodetext1Label,
					_EligibleGame,
					_EntryCodetext2Label
				}
			};

            const string ticketImageSource = "https://s3.amazonaws.com/promo-assets/play.example/images/uploads/promotions/ticket_1.png";

		    // The sample image is loaded from a remote URI and cached for 24 hours, so it is not
		    // downloaded again on every visit within that time.
		    _TicketImage = new Image
		    {
		        HeightRequest = 700,
		        Source = new UriImageSource
		        {
		            CacheValidity = new TimeSpan(24, 0, 0),
		            CachingEnabled = true,
		            Uri = new Uri(ticketImageSource)
		        }
		    };

		    // Child order sets the vertical order on screen: top bar, instructions, inputs,
		    // buttons, then the sample image.
		    _FormLayout = new StackLayout
		    {
		        HorizontalOptions = LayoutOptions.FillAndExpand,
		        VerticalOptions = LayoutOptions.StartAndExpand,
		        Children = { _TopBar, textStack, inputGrid, _ButtonGroup, _TicketImage }
		    };

		    _Layout.Children.Add(_FormLayout,
		        Constraint.Constant(0),
		        Constraint.Constant(0),
		        Constraint.RelativeToParent(p => p.Width),
		        Constraint.RelativeToParent(p => p.Height));

		    // Padding is 10 on the left and right and 5 on the top and bottom; IsLoading on the
		    // view model switches the loading display on and off.
		    _LoadingView = new LoadingView
		    {
		        Content = new ScrollView { Padding = new Thickness(10, 5), Content = _FormLayout },
		        Style = AppConfig.LoadingViewStyle
		    };
		    _LoadingView.SetBinding(LoadingView.IsLoadingProperty, "IsLoading");

		    Content = _LoadingView;
		}

		/// <summary>
		/// True only when neither entry has focus and both are empty, with null Text counted as
		/// length 0. For example, entry code "AB", an empty game number and no focus give 2 + 0 =
		/// 2, so the result is false and Play is disabled.
		/// </summary>
		private bool CheckPlayFocus()
		{
			var a = _EightDigitCodeEntry.Text == null ? 0 : _EightDigitCodeEntry.Text.Length;
			var b = _GameNumberEntry.Text == null ? 0 : _GameNumberEntry.Text.Length;
			return !_GameNumberEntry.IsFocused && !_EightDigitCodeEntry.IsFocused && a + b == 0;
		}

		/// <summary>
		/// Focus does not matter here; only exact lengths count. A 9-character code with "123"
		/// gives false, and a 10-character code with "123" gives true.
		/// </summary>
		private bool CheckSubmitFocus()
		{
			var a = _EightDigitCodeEntry.Text == null ? 0 : _EightDigitCodeEntry.Text.Length;
			var b = _GameNumberEntry.Text == null ? 0 : _GameNumberEntry.Text.Length;
			return a == 10 && b == 3;
		}

		private void _EntryTextChanged(object sender, TextChangedEventArgs e)
		{
			// Buttons are refreshed before the type and null checks, so they update even when the
			// handler returns early.
			_PlayNow.IsEnabled = CheckPlayFocus();
			_SubmitBtn.IsEnabled = CheckSubmitFocus();

			if (!(sender is Entry entry)) return;
		    // Returning on a null new value means entry.Text is treated as non-null below.
		    if(e.NewTextValue == null) return;

            var text = entry.Text.ToUpper();
            // Only the last character is removed, which handles one extra keystroke. For example,
            // "abcdefghijk" becomes "ABCDEFGHIJK", then "ABCDEFGHIJ".
            if (text.Length > 10)
		    {
                text = text.Remove(text.Length - 1);
            }
		    // Writing Text back can raise TextChanged again; on that pass the text is already
		    // upper-case and at most 10 characters long, so it stays the same.
		    entry.Text = text;
		}

	   private void _EntryTextChangedGameNumber(object sender, TextChangedEventArgs e)
	   {
		   _PlayNow.IsEnabled = CheckPlayFocus();
		   _SubmitBtn.IsEnabled = CheckSubmitFocus();
		   if (!(sender is Entry entry)) return;
		   if(e.NewTextValue == null) return;

		   // This follows the same trimming pattern and button updates as the entry code, with a
		   // limit of 3.
		   var text = entry.Text.ToUpper();
		   // For example, typing a fourth digit into "123" gives "1234", which is trimmed back to
		   // "123".
		   if (text.Length > 3)
		   {
			   text = text.Remove(text.Length - 1);
		   }
		   entry.Text = text;
	   }

		/// <summary>
		/// Handles Focused and Unfocused for both entries. Tapping into an empty game number, for
		/// example, makes CheckPlayFocus false, so Play stays disabled while either field has
		/// focus.
		/// </summary>
		private void _EntryFocused(object sender, FocusEventArgs e)
		{
			_PlayNow.IsEnabled = CheckPlayFocus();
			_SubmitBtn.IsEnabled = CheckSubmitFocus();
		}
	}
}
