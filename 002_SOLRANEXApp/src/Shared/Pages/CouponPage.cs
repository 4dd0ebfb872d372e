/*
 * Shows a coupon as a popup page with a close button, a prize description, a two-part coupon
 * number with the second part underlined, and notes for the retailer and for printing. Two blocks
 * share a single "IsValid" binding: the coupon details show when it is true, and an error message
 * shows when it is false. The error block gets the negated value through the nested converter, so
 * exactly one block is visible for any bool value. The constructor sets no BindingContext, so the
 * displayed values (Value, Code1, Code2, IsValid) depend on one being supplied for the page.
 * Closing pops the topmost popup from the popup plugin's stack.
 */
using System;

using SOLRANEX.App.Shared.ViewModels;
using SOLRANEX.App.Shared.Views;

using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Buttons;
using SOLRANEX.Forms.MVVM.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Pages
{
    public class CouponPage : ExPopupPage
    {
        TopBar _TopBar;
        StackLayout _Layout;
        StackLayout _Content;
        StackLayout _ErrorContent;

        public CouponPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            Style = AppConfig.PageStyle;
            BackgroundColor = AppConfig.BackgroundColor;

            _TopBar = new TopBar()
            {
                Alignment = TextAlignment.End,
                Title = "Coupon",
                BtnText = "btn_close.png",
                HeightRequest = 60,
                Command = new Command(async () => {
                    // This page is a popup, so it is closed through the Rg.Plugins.Popup
                    // navigation stack rather than the page's Navigation. The call removes
                    // whichever popup is on top.
                    await PopupNavigation.Instance.PopAsync(animate: true);
                })
            };

            _Layout = new StackLayout
            {
                Padding = AppConfig.DefaultPadding,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(30, 0),
            };

            var prizeDescriptionTitle = new ExLabel()
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Tahoma",
                FontSize = 18,
                Text = "Prize Description:",
                TextColor = AppConfig.TextColor,
                VerticalTextAlignment = TextAlignment.Center
            };

            var prizeDescription = new ExLabel
            {
                FontFamily = "Tahoma",
                FontSize = 18,
                Margin = new Thickness(15, 0, 0, 0),
                Text = "Placeholder",
                TextColor = AppConfig.TextColor,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The "Placeholder" text shows only until a binding context supplies Value, which then
            // replaces it.
            prizeDescription.SetBinding(Label.TextProperty, "Value");

            var couponNumberTitle = new ExLabel()
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Tahoma",
                FontSize = 18,
                Text = "Coupon Number:",
                TextColor = AppConfig.TextColor,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The two Auto columns size to the two halves of the code and place them side by side,
            // 5 units apart. The Star column takes the remaining width, keeping both halves
            // against the left edge. Row 0 holds the text, and row 1, fixed at 2 units, holds the
            // underline.
            var CouponNumber = new Grid
            {
                ColumnDefinitions =
                                    {
                                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto) },
                                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto) },
                                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                                    },
                ColumnSpacing = 5,
                Margin = new Thickness(15, 0, 0, 0),
                RowSpacing = 1,
                RowDefinitions = {
                                     new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
									 new RowDefinition { Height = new GridLength(2, GridUnitType.Absolute) }
                                   }
            };

            var firstPart = new ExLabel()
            {
                FontFamily = "Tahoma",
                FontSize = 18,
                Margin = new Thickness(0),
                TextColor = AppConfig.TextColor,
                VerticalTextAlignment = TextAlignment.End,
            };
            CouponNumber.Children.Add(firstPart, 0, 0);
            firstPart.SetBinding(Label.TextProperty, "Code1");

            var secondPart = new ExLabel()
            {
                FontFamily = "Tahoma",
                FontSize = 18,
                Margin = new Thickness(0),
                TextColor = AppConfig.TextColor,
                VerticalTextAlignment = TextAlignment.End,
            };
            CouponNumber.Children.Add(secondPart, 1, 0);
            secondPart.SetBinding(Label.TextProperty, "Code2");

            // Placed in column 1, row 1, this line underlines only the second half of the code.
            // Because column 1 is Auto, the line's width follows the width of Code2's text. This
            // is the part the retailer note asks to be entered as the underlined digits.
            CouponNumber.Children.Add(new BoxView { Color = AppConfig.TextColor }, 1, 1);

            var retailerNote = new ExLabel
            {
                FontFamily = "Tahoma",
                FormattedText = new FormattedString
                {
                    Spans = { new Span
						{
							Text = "Retailer: ",
							FontAttributes = FontAttributes.Bold,
							FontSize = 18
                        },
                        new Span
						{
						    Text = " Press the COUPON KEY on the home screen of your terminal, select INSTANT COUPON, manually enter the 5 underlined digits.",
						    FontSize = 18
                        }
                    }
                },
                TextColor = AppConfig.TextColor,
                VerticalTextAlignment = TextAlignment.Center
            };

            var printNote = new ExLabel
            {
                FontFamily = "Tahoma",
                FormattedText = new FormattedString
                {
                    Spans = { new Span
						{
							Text = "Note:",
							FontAttributes = FontAttributes.Bold,
							FontSize = 18
                        },
                        new Span
						{
						    Text = " For a printable version of this coupon please visit your Account History page at coupons-portal.example. Instant game coupons are valid one time.",
						    FontSize = 18
                        }
                    }
                },
                TextColor = AppConfig.TextColor,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Groups the coupon details into a single block so one binding can show or hide them
            // together.
            _Content = new StackLayout() { Children = {
                    prizeDescriptionTitle,
                    prizeDescription,
                    couponNumberTitle,
                    CouponNumber,
                    retailerNote,
                    printNote
                }
            };
            // With IsValid true, this block shows; with IsValid false, it hides and the error
            // block below shows instead.
            _Content.SetBinding(IsVisibleProperty, "IsValid");

            // Starts hidden so the error text does not appear before a binding context exists.
            // Once IsValid is bound, the converter drives visibility; for example, IsValid false
            // becomes true here.
            _ErrorContent = new StackLayout() { IsVisible = false,
                Children = {
                    new ExLabel()
                    {
                        FontFamily = "Tahoma",
                        FontSize = 18,
                        Margin = new Thickness(0),
                        Text = "We are unable to retrieve your coupon.\nPlease try again later.",
                        TextColor = AppConfig.TextColor,
                        VerticalTextAlignment = TextAlignment.End
                    }
                }
            };
            _ErrorContent.SetBinding(IsVisibleProperty, "IsValid", converter: new InvertBoolenConverter());

            _Layout.Children.Add(_TopBar);
            _Layout.Children.Add(_Content);
            _Layout.Children.Add(_ErrorContent);

            Content = _Layout;
        }

        /// <summary>
        /// Negates bool values in both directions, so a two-way binding round-trips consistently.
        /// For example, true becomes false and false becomes true.
        /// </summary>
        public class InvertBoolenConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The type test fails for null and for any non-bool, so those values are returned
                // unchanged; a null IsValid stays null rather than becoming a bool.
                if (value is bool)
                {
                    return !(bool)value;
                }

                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is bool)
                {
                    return !(bool)value;
                }

                return value;
            }
        }
    }
}
