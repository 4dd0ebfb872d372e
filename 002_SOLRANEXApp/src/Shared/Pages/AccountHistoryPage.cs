/*
 * Builds a white page that hides the system navigation bar and stacks, from top to bottom, a top
 * bar, a notice label, a header template, the history list, a coupon link row and a small
 * footnote. Every bound control reads from an AccountHistoryViewModel created in the constructor,
 * and each binding is matched to a view-model property by name. The list takes its items, item
 * template, empty-state content and loading flag from that model, and the notice takes its text
 * and visibility. The top bar's command pops this page off the navigation stack.
 */
using System;
using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.App.Shared.Views.CellTemplates;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.MVVM.Pages;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace SOLRANEX.App.Shared.Pages
{
    class AccountHistoryPage : ExPage
	{
		StackLayout _Layout;
        ExListView _History;
        Label _Disclaimer;
        TopBar _TopBar;

        public AccountHistoryPage()
		{
            // The custom TopBar below stands in for the system bar, so the system bar is hidden to
            // avoid showing two.
            NavigationPage.SetHasNavigationBar(this, false);
      
            BackgroundColor = Color.White;
            // Assigned before the list is built because the list copies this value into its own
            // BindingContext when it is created; the other controls inherit it once they are
            // placed under Content.
            BindingContext = new AccountHistoryViewModel();

            _TopBar = new TopBar()
            {
                Alignment = TextAlignment.Start,
                BtnText = AppConfig.BackButtonText,
                MinimumHeightRequest = 50,
                HeightRequest = 50,
                Command = new Command(async () => {
                    await this.Navigation.PopAsync();
                }),
                Title = "Account History"
            };

            _Layout = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // RetainElement makes the list create a cell for each item rather than recycling cells
            // as it scrolls.
            _History = new ExListView(ListViewCachingStrategy.RetainElement)
            {
                Margin = new Thickness(10),
                BindingContext = this.BindingContext,
                BackgroundColor = Color.Transparent,
                LoadingIndicatorColor = AppConfig.ColorBlue,
            }; 
            // Binding paths are plain strings resolved at runtime, so renaming a view-model
            // property without updating these leaves the list at its default value with no build
            // error.
            _History.SetBinding(ExListView.ItemsSourceProperty, "History");
            _History.SetBinding(ExListView.ItemTemplateProperty, "ItemTemplate");
            _History.SetBinding(ExListView.EmptyContentProperty, "EmptyContent");
            _History.SetBinding(ExListView.IsLoadingProperty, "IsLoading");

            var formattedString = new FormattedString();

            formattedString.Spans.Add(new Span { Text = "* Only one year of data is available in Account History.\n", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });

            _Disclaimer = new Label
            {
                FormattedText = formattedString,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 10)
            };

			Hyperlink viewCoupons = new Hyperlink()
			{
				CommandParameter = "history",
				HorizontalOptions = LayoutOptions.Center,
				Text = "View Coupons",
				VerticalOptions = LayoutOptions.EndAndExpand,
            };

            // The view model's "Command" runs on tap and receives "history" as its parameter.
            viewCoupons.SetBinding(Hyperlink.CommandProperty, "Command");

            var onMobile = new ExLabel()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "on mobile web to redeem."
            };

			// The negative bottom margin of 15 cancels the parent layout's Spacing of 15, so the
			// link row and the footnote below it sit with no gap between them (15 + -15 = 0).
			var sl = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
                Children = { viewCoupons, onMobile },
				Margin = new Thickness(0,0,0,-15),
			};

			var ticket = new HistoryHeaderTemplate()
			{
				Margin = new Thickness(10, 0)
			};

			Label checkRetailerAccount = new Label()
            {
                Margin = new Thickness(0),
				Padding = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = AppConfig.TextBoldStyle,
            };
			checkRetailerAccount.SetBinding(Label.TextProperty, "HistoryNotice");
			// Visibility is bound separately from the text, so the view model can hide the notice
			// without clearing its text.
			checkRetailerAccount.SetBinding(IsVisibleProperty, "IsVisibleHistoryNotice");

			StackLayout checkRetailerAccountContainer = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				Children = { checkRetailerAccount },

			};

			// The order of these adds is the top-to-bottom order on screen.
			_Layout.Children.Add(_TopBar);
			_Layout.Children.Add(checkRetailerAccountContainer);
			_Layout.Children.Add(ticket);
            _Layout.Children.Add(_History);
			_Layout.Children.Add(sl);
			_Layout.Children.Add(_Disclaimer);


			Content = _Layout; 
		}
	}
}
