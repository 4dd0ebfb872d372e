/*
 * Builds the landing screen as one RelativeLayout that stacks a full-screen background, a name
 * label, a menu button, a logo, a column of three action buttons, two audio toggles, a version
 * badge and an ad strip. Each position and size is a lambda on the parent's current size, so the
 * layout recomputes on every pass. Many sizes go through the resolved ILayoutService, which takes
 * an image file name, a design height and the parent height. Taps and images reach the view model
 * only through bindings on RootPageViewModel property names.
 */
using System;
using SOLRANEX.Core;
using SOLRANEX.Core.IOC;
using SOLRANEX.Forms;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.MVVM.Pages;
using SOLRANEX.Forms.Services.Layout;
using SOLRANEX.Forms.Templates.Inputs;
using Xamarin.Forms;
using SOLRANEX.App.Shared;
using SOLRANEX.App.Shared.Views;
using SOLRANEX.App.Shared.Data;
using SOLRANEX.App.Shared.ViewModels;

namespace SOLRANEX.App.Shared.Pages
{
    /// <summary>
    /// Main page/landing page. Also contains BackgroundImage.
    /// </summary>
    public class MainPage : ExPage
    {
        #region Private classVars
        /// <summary>
        /// Width and height, in layout units, of each audio grid column and its single row.
        /// </summary>
        const double AudioBtnSize = 40;
        const double GeneralMargin = 10;
        const double menuYMargin = 10;
        const double logo_height = 240;
        const double logoYMargin = 15;
        const double btnHeight = 75;
        const double gameBtnHeight = 100;
        const String LOGO_FILENAME = "app_logo.png";
        const String GAME_BTNS_FILENAME = "btn_menu_on.png";

        ImageAd _Ad;
        Xamarin.Forms.Image _BackgroundImage;
        ExImage _BuyBtn;
       
        RelativeLayout _Layout;
        Xamarin.Forms.Image _Logo;
        ExImage _MenuBtn;
        ExImage _MusicBtn;
        ExImage _PrizeBtn;
        ExImage _SfxBtn;
        ExLabel _Name;
        ExImage _TryBtn;
        Label _BuildLabel;

        #endregion

        #region Constructors
        public MainPage()
        {
            // Resolved once here; the constraint lambdas below capture it and call it on every
            // layout pass.
            var layout = Resolver.Resolve<ILayoutService>();
            //Set NAvbar hidden
            NavigationPage.SetHasNavigationBar(this, false);

            //Initialize Vars
            _Layout = new RelativeLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand};
            _BackgroundImage = new Xamarin.Forms.Image() { Source = "Homescreen_background.png", Aspect = Aspect.AspectFill };
            // Added first, so every later child draws above the background, which is stretched to
            // the parent's full width and height.
            _Layout.Children.Add(_BackgroundImage, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(p => p.Width), Constraint.RelativeToParent(p => p.Height));

                _Name = new ExLabel()
                {
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontFamily= "Tahoma"
                };
                // Binding paths use nameof, so renaming the view model property also renames the
                // path; they resolve against whatever BindingContext the page is given.
                _Name.SetBinding(Label.TextProperty, nameof(RootPageViewModel.Name));

            // Every menu-style button sends MenuCommand, and only the MasterItem parameter tells
            // them apart: Target "master" here, "main" for the three action buttons.
            _MenuBtn = new ExImage() { CommandParameter = new MasterItem() { Data = "show", Target = "master" }, Source = "splash_menu.png", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
            _MenuBtn.SetBinding(ExImage.CommandProperty, nameof(RootPageViewModel.MenuCommand));

            _Logo = new Xamarin.Forms.Image() { Aspect = Aspect.AspectFit, Source = LOGO_FILENAME };
            _PrizeBtn = new ExImage() { CommandParameter = new MasterItem() { Data = "play_for_prizes", Target = "main" }, Source = "Play_For_Prizes.png" };
            _PrizeBtn.SetBinding(ExImage.CommandProperty, nameof(RootPageViewModel.MenuCommand));

            _TryBtn = new ExImage() { CommandParameter = new MasterItem() { Data = "try_it", Target = "main" }, Source = "Try_It_Button.png" };
            _TryBtn.SetBinding(ExImage.CommandProperty, nameof(RootPageViewModel.MenuCommand));

            _BuyBtn = new ExImage() { CommandParameter = new MasterItem() { Data = "buy_online", Target = "main" }, Source = "Buy_Online.png" };
            _BuyBtn.SetBinding(ExImage.CommandProperty, nameof(RootPageViewModel.MenuCommand));


            // Both audio toggles share ToggleSoundCommand and differ only by this string
            // parameter; their images are bound so each icon follows the view model's state.
            _SfxBtn = new ExImage() { CommandParameter = "Sfx" };

            _SfxBtn.SetBinding(ExImage.SourceProperty, nameof(RootPageViewModel.SfxImageSource));
            _SfxBtn.SetBinding(ExImage.CommandProperty, nameof(RootPageViewModel.ToggleSoundCommand));

            _MusicBtn = new ExImage() { CommandParameter = "Music" };
            _MusicBtn.SetBinding(ExImage.SourceProperty, nameof(RootPageViewModel.MusicImageSource));
            _MusicBtn.SetBinding(ExImage.CommandProperty, nameof(RootPageViewModel.ToggleSoundCommand));


            // Source, loading state and click all come from the view model; the page only places
            // the ad.
            _Ad = new ImageAd() { IndicatorColor = Color.White, Aspect = Aspect.Fill };
            _Ad.SetBinding(ImageAd.SourceProperty, nameof(RootPageViewModel.AdInfo));
            _Ad.SetBinding(ImageAd.IsLoadingProperty, nameof(RootPageViewModel.IsAdLoading));
            _Ad.SetBinding(ImageAd.CommandProperty, nameof(RootPageViewModel.AdClickCommand));

                //Add children to main layout
                _Layout.Children.Add(_Name,
                    Constraint.Constant(GeneralMargin),
                    Constraint.Constant(GeneralMargin),
                   Constraint.RelativeToParent(p => ((p.Width / 2) - 20)),
                   Constraint.RelativeToParent(p => (p.Height - 20)));

            // Design height fed to the layout service for the menu button.
            int menu_btn_height = 80;
            // Right-aligned: x is the parent width minus the margin minus the same width given to
            // widthConstraint, leaving a 10-unit gap on the right.
            _Layout.Children.Add(_MenuBtn,
                xConstraint: Constraint.RelativeToParent(p => (p.Width - GeneralMargin) - layout.GetWidth(LOGO_FILENAME, menu_btn_height, p.Height)),
                yConstraint: Constraint.Constant(GeneralMargin),
                widthConstraint: Constraint.RelativeToParent(p => layout.GetWidth(LOGO_FILENAME, menu_btn_height, p.Height)),
                heightConstraint: Constraint.RelativeToParent(p => layout.GetHeight(menu_btn_height, p.Height)));

            // Width and height are both scaled by 1.42, and XOffset is given the matching scaled
            // height (240 × 1.42 = 340.8). The top sits the height of one 75-unit button plus 15
            // minus 10 below the top.
            _Layout.Children.Add(_Logo,
                xConstraint: Constraint.RelativeToParent(p => layout.XOffset(LOGO_FILENAME, logo_height * 1.42, p.Height, p.Width)),
                yConstraint: Constraint.RelativeToParent(p => layout.GetHeight(btnHeight, p.Height) + logoYMargin - GeneralMargin),
                widthConstraint: Constraint.RelativeToParent(p =>
                        (layout.GetWidth(LOGO_FILENAME, logo_height, p.Height) * 1.42)),
                heightConstraint: Constraint.RelativeToParent(p => 
                        (layout.GetHeight(logo_height, p.Height) * 1.42))
            );

            // Three equal star rows split the grid's height into thirds, one per action button,
            // stacked in the order of the three Add calls below.
            var btnGrid = new Grid
            {
                RowDefinitions = {
                                    new RowDefinition{ Height = new GridLength(1.5, GridUnitType.Star) },
                                    new RowDefinition{ Height = new GridLength(1.5, GridUnitType.Star) },
                                    new RowDefinition{ Height = new GridLength(1.5, GridUnitType.Star) }
                                }
            };
            btnGrid.Children.Add(_PrizeBtn, 0,0);
            btnGrid.Children.Add(_TryBtn, 0,1);
            btnGrid.Children.Add(_BuyBtn, 0,2);

            // The y term p.Width * (75 / 324d) * (3/2f) is 1.5 times the ad strip height; on a
            // 324-wide parent that is 75 × 1.5 = 112.5. The d and f suffixes force floating-point
            // division, since 75/324 and 3/2 in integers would give 0 and 1.
            _Layout.Children.Add(
                btnGrid,
                xConstraint: Constraint.RelativeToParent(p => layout.XOffset(GAME_BTNS_FILENAME, gameBtnHeight, p.Height, p.Width)),
                yConstraint: Constraint.RelativeToParent(p => p.Height - layout.GetHeight(btnHeight * 3 + GeneralMargin + 80, p.Height) - GeneralMargin - p.Width * (75 / 324d) * (3/2f) ),
                widthConstraint: Constraint.RelativeToParent(p => layout.GetWidth(GAME_BTNS_FILENAME, gameBtnHeight, p.Height)),
                heightConstraint: Constraint.RelativeToParent(p => (layout.GetHeight(gameBtnHeight * 3, p.Height)))
            );

            // Two fixed 40-unit columns hold the sound-effects and music toggles; the star column
            // takes any width left.
            var audioGrid = new Grid
            {
                ColumnDefinitions = { 
                                        new ColumnDefinition { Width = new GridLength(AudioBtnSize, GridUnitType.Absolute) }, 
                                        new ColumnDefinition { Width = new GridLength(AudioBtnSize, GridUnitType.Absolute) }, 
                                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                      },

                RowDefinitions = {
                                    new RowDefinition { Height = new GridLength(AudioBtnSize, GridUnitType.Absolute) }
                                 }
            };
            audioGrid.Children.Add(_SfxBtn, 0, 0);
            audioGrid.Children.Add(_MusicBtn, 1, 0);


            // Placed just above the ad strip: parent height minus one scaled button height, the
            // margin, and the ad height.
            _Layout.Children.Add(
                audioGrid,
                xConstraint: Constraint.Constant(GeneralMargin),
                yConstraint: Constraint.RelativeToParent(p => p.Height - layout.GetHeight(btnHeight, p.Height) - GeneralMargin - p.Width * (75 / 324d) ),
                widthConstraint: Constraint.RelativeToParent(p => layout.GetWidth("btn_music_off.png", btnHeight, p.Height) * 2 + AudioBtnSize),
                heightConstraint: Constraint.RelativeToParent(p => layout.GetHeight(btnHeight, p.Height))
            );

            var versionMessage = "App Version: " + Xamarin.Essentials.VersionTracking.CurrentVersion;
            _BuildLabel = new Label() { Text = versionMessage, TextColor= Color.White,  FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            var labelFrame = new Frame()
            {
                CornerRadius = 5,
                Content = _BuildLabel,
                Padding = new Thickness(5, 0),
                BackgroundColor = Color.Gray
            };
            // Asks the label for its requested width at each layout pass, so the badge's x follows
            // the version text length.
            Func<RelativeLayout, double> getBuildLabelWidth = (RelativeLayout parent) => { return _BuildLabel.Measure(parent.Width, parent.Height).Request.Width; };
            // With no width or height constraint the frame takes its own size. x leaves a right
            // gap of 10% of the label width: a 200-wide label on a 400-wide parent sits at 400 −
            // 220 = 180.
            _Layout.Children.Add(
               labelFrame,
              xConstraint: Constraint.RelativeToParent(p => p.Width - (getBuildLabelWidth(p) * 1.1)),
              yConstraint: Constraint.RelativeToParent(p => p.Height - layout.GetHeight(btnHeight, p.Height) - p.Width * (75 / 324d))
            );

            // The ad spans the full width at a fixed 75:324 height-to-width ratio, anchored to the
            // bottom edge; a 648-wide parent gives a 150-tall strip starting 150 above the bottom.
            _Layout.Children.Add(
               _Ad,
              xConstraint: Constraint.Constant(0),
              yConstraint: Constraint.RelativeToParent(p => p.Height - p.Width * (75 / 324d)),
              widthConstraint: Constraint.RelativeToParent(p => p.Width),
              heightConstraint: Constraint.RelativeToParent(p => p.Width * (75 / 324d))
            );


            #endregion

            // The layout replaces the page content; nothing is shown until this assignment.
            Content = _Layout;

        }
        /// <summary>
        /// Adds no behaviour beyond the base page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

        }
          
    }
}
