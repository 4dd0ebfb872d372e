/*
 * A container that shows the caller's content and can lay a loading overlay over it. The
 * constructor builds a fixed tree once: a Grid holding the content and then a RelativeLayout
 * overlay. The overlay holds a dimming box, a spinner and a caption. Each bindable property's
 * change handler copies its new value straight onto the matching child, so these children are the
 * only state. Changing Content rebuilds the grid, keeping the overlay added last so it stacks
 * above the content.
 */
using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls
{
    public class LoadingView : ContentView
    {
        #region Private Fields

        /// <summary>
        /// The caption defaults to "Loading . . ."; a change is written straight to the label.
        /// </summary>
        private static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(LoadingView),
            defaultValue: "Loading . . .", propertyChanged: (bindableObject, oldValue, newValue) => ((LoadingView) bindableObject).OnTextPropertyChanged((string) oldValue, (string) newValue));

        private ActivityIndicator _ActivityIndicator;
        private ExLabel _Label;
        private Grid _Layout;
        private RelativeLayout _LoadingLayer;

        private BoxView _OpacityLayer;

        #endregion


        #region Properties

        /// <summary>
        /// The caller's view is kept in this property, while base.Content always stays the internal
        /// grid. Setting it rebuilds the grid rather than replacing the whole view.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof (View), typeof (LoadingView),
            propertyChanged: (bindable, oldValue, newValue) => ((LoadingView) bindable).OnContentPropertyChanged((View) oldValue, (View) newValue));

        public View Content
        {
            get { return (View) GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Only toggles the overlay's visibility; the content underneath stays in place either way.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create("IsLoading", typeof (bool), typeof (LoadingView), false,
            propertyChanged: (bindableObject, oldValue, newValue) => ((LoadingView) bindableObject).OnIsLoadingPropertyChanged((bool) oldValue, (bool) newValue));

        public bool IsLoading
        {
            get { return (bool) GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        /// <summary>
        /// Drives the colour of the dimming box, black by default, rather than the background of
        /// the whole control.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof (Color), typeof (LoadingView), Color.Black,
            propertyChanged: (bindableObject, oldValue, newValue) => ((LoadingView) bindableObject).OnBackgroundColorPropertyChanged((Color) oldValue, (Color) newValue));

        public Color BackgroundColor
        {
            get { return (Color) GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// One value colours both the spinner and the caption text, white by default.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof (Color), typeof (LoadingView), Color.White,
            propertyChanged: (bindableObject, oldValue, newValue) => ((LoadingView) bindableObject).OnColorPropertyChanged((Color) oldValue, (Color) newValue));

        public Color Color
        {
            get { return (Color) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Applies only to the dimming box. The default 0.25 lets the content show through the
        /// overlay.
        /// </summary>
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof (double), typeof (LoadingView), 0.25,
            propertyChanged: (bindable, oldValue, newValue) => ((LoadingView) bindable).OnOpacityChanged((double) oldValue, (double) newValue));

        public double Opacity
        {
            get { return (double) GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        #endregion


        #region Constructors

        public LoadingView()
        {
            _Layout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The property getters here return their defaults, because no property has been set
            // yet in the constructor.
            _ActivityIndicator = new ActivityIndicator
            {
                Color = Color,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = true,
                IsRunning = true
            };

            _Label = new ExLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color,
                Text = Text
            };

            _OpacityLayer = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Opacity = Opacity,
                BackgroundColor = BackgroundColor,
            };
            // Starts hidden because IsLoading defaults to false.
            _LoadingLayer = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = IsLoading
            };
            // The dimming box fills the whole overlay, from (0,0) to the parent's width and
            // height.
            _LoadingLayer.Children.Add(_OpacityLayer, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
            // The 50×50 spinner sits just above the centre. With a 400×800 parent it lands at x =
            // 400/2 − 25 = 175 and y = 800/2 − 50 = 350, so it ends at 400, the vertical centre.
            _LoadingLayer.Children.Add(_ActivityIndicator, Constraint.RelativeToParent(parent => parent.Width/2 - 25),
                Constraint.RelativeToParent(parent => parent.Height/2 - 50),
                Constraint.Constant(50),
                Constraint.Constant(50));
            // The caption spans the full width and starts at the vertical centre, right under the
            // spinner. With an 800 high parent it covers y = 400 to 450.
            _LoadingLayer.Children.Add(_Label, Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height/2),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.Constant(50));

            _Layout.Children.Clear();

            // On the parameterless path Content is still unset here. The other constructor assigns
            // it afterwards, and that assignment rebuilds the children through
            // OnContentPropertyChanged.
            if (Content != null)
                _Layout.Children.Add(Content);

            _Layout.Children.Add(_LoadingLayer);

            base.Content = _Layout;
        }

        /// <summary>
        /// Builds the full tree first, then assigns the content so the change handler puts it
        /// beneath the overlay.
        /// </summary>
        public LoadingView(View content) : this()
        {
            Content = content;
        }

        #endregion


        #region Methods

        /// <summary>
        /// The guard skips rebuilding until the constructor has created the grid. Content is added
        /// before the overlay so the overlay, added last, draws on top in the same grid cell. A
        /// null value leaves only the overlay.
        /// </summary>
        private void OnContentPropertyChanged(View oldValue, View newValue)
        {
            if (_Layout == null) return;

            _Layout.Children.Clear();

            if (newValue != null)
                _Layout.Children.Add(newValue);

            _Layout.Children.Add(_LoadingLayer);
        }

        private void OnIsLoadingPropertyChanged(bool oldValue, bool newValue)
        {
            if (_LoadingLayer != null)
                _LoadingLayer.IsVisible = newValue;
        }

        private void OnBackgroundColorPropertyChanged(Color oldValue, Color newValue)
        {
            if (_OpacityLayer != null)
                _OpacityLayer.BackgroundColor = newValue;
        }

        /// <summary>
        /// The spinner and the caption share one colour, so both are updated together.
        /// </summary>
        private void OnColorPropertyChanged(Color oldValue, Color newValue)
        {
            if (_ActivityIndicator != null)
                _ActivityIndicator.Color = newValue;

            if (_Label != null)
                _Label.TextColor = newValue;
        }

        private void OnTextPropertyChanged(string oldValue, string newValue)
        {
            if (_Label != null)
                _Label.Text = newValue;
        }

        private void OnOpacityChanged(double oldValue, double newValue)
        {
            if (_OpacityLayer != null)
                _OpacityLayer.Opacity = newValue;
        }

        #endregion
    }
}
