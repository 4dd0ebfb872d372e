using System;
using System.Linq.Expressions;

using SOLRANEX.Core.IOC;
using SOLRANEX.Core.Services.Device;

using Xamarin.Forms;

namespace SOLRANEX.Forms.MVVM.Pages
{
	/// <summary>
	/// Custom content page that implements drawer functionality for a
	/// Navigation Drawer, which is simply a floating page that slides from
	/// the top as a single form.
	/// </summary>
	public class DropdownPage : ExPage
	{
		/// <summary>
		/// The shade fades to this opacity when the dropdown is shown and to 0 when it is hidden.
		/// </summary>
		private const double ShadeOpacity = 0.5;
		private const uint ShaderFadeDuration = 250;
		private const uint DropdownMoveDuration = 250;

		/// <summary>
		/// The bindable property can shader toggle.
		/// </summary>
		public static readonly BindableProperty CanShaderToggleProperty = BindableProperty.Create(
			"CanShaderToggle", typeof(bool), typeof(DropdownPage), true, BindingMode.OneWay,
			null, (bindable, oldValue, newValue) => 
				((DropdownPage)bindable).OnCanShaderTogglePropertyChanged((bool)oldValue, (bool)newValue));

		/// <summary>
		/// The bindable property for Content.
		/// </summary>
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(
			"Content", typeof(View), typeof(DropdownPage), null, BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => 
				((DropdownPage)bindable).OnContentPropertyChanged((View)oldValue, (View)newValue));

		/// <summary>
		/// The bindable property for DropdownContent.
		/// </summary>
		public static readonly BindableProperty DropdownContentProperty = BindableProperty.Create(
			"DropdownContent", typeof(View), typeof(DropdownPage), null, BindingMode.OneWay, null,
			(bindable, oldValue, newValue) =>
				((DropdownPage)bindable).OnDropdownContentPropertyChanged((View)oldValue, (View)newValue));

		/// <summary>
		/// The bindable property for determining if the dropdown is visible.
		/// </summary>
		public static readonly BindableProperty DropdownVisibleProperty = BindableProperty.Create(
			"IsDropdownVisible", typeof(bool), typeof(DropdownPage), false, BindingMode.TwoWay, null,
			(bindable, oldValue, newValue) =>
				((DropdownPage)bindable).OnDropdownVisiblePropertyChanged((bool)oldValue, (bool)newValue));

		/// <summary>
		/// A bool value that determines if pressing the shader
		/// will cause the Dropdown view to be toggled.
		/// </summary>
		public bool CanShaderToggle
		{
			get { return (bool)GetValue(CanShaderToggleProperty); }
			set { SetValue(CanShaderToggleProperty, value); }
		}

		/// <summary>
		/// Gets the Content property. When this is overridden the Content
		/// must be passed to the page via XAML & not the constructor
		/// </summary>
		public new View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		/// <summary>
		/// Gets or sets the content of the dropdown
		/// </summary>
		public View DropdownContent
		{
			get { return (View)GetValue(DropdownContentProperty); }
			set { SetValue(DropdownContentProperty, value); }
		}

		/// <summary>
		/// Gets or sets the drawer visible state
		/// </summary>
		public bool IsDropdownVisible
		{
			get { return (bool)GetValue(DropdownVisibleProperty); }
			set { SetValue(DropdownVisibleProperty, value); }
		}


		/// <summary>
		/// Builds the layout lazily, on the first property change. Children are added in draw
		/// order: page content at the bottom, the shade over it and the dropdown on top.
		/// </summary>
		private void Initialize()
		{
			// A hidden dropdown is moved up by the full display height. Showing it translates it
			// back to 0.
			_YOffset = Resolver.Resolve<IDeviceService>().Display.Height;

			_Layout = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			_Shader = new BoxView
			{
				Color = Color.Black,
				IsVisible = IsDropdownVisible,
				Opacity = IsDropdownVisible ? ShadeOpacity : 0
			};

			// The tap recognizer is attached only if CanShaderToggle is true when the layout is
			// built. Later changes go through OnCanShaderTogglePropertyChanged.
			if (CanShaderToggle)
			{
				_Shader.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(ToggleDropdown)
				});
			}

			if (Content != null)
			{
				_Layout.Children.Add(
					Content,
					Constraint.Constant(0),
					Constraint.Constant(0),
					Constraint.RelativeToParent(p => p.Width),
					Constraint.RelativeToParent(p => p.Height));
			}

			// The shade must be added after Content and before DropdownContent. Later children
			// draw on top, so this order keeps the dimming between the two.
			_Layout.Children.Add(
				_Shader,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent(p => p.Width),
				Constraint.RelativeToParent(p => p.Height));

			if (DropdownContent != null)
			{
				DropdownContent.IsEnabled = IsDropdownVisible;
				// The starting position and enabled state match the current visibility without
				// animating.
				DropdownContent.TranslationY = IsDropdownVisible ? 0 : -_YOffset;
				_Layout.Children.Add(
					DropdownContent,
					Constraint.Constant(0),
					Constraint.Constant(0),
					Constraint.RelativeToParent(p => p.Width),
					Constraint.RelativeToParent(p => p.Height));
			}

			// The page shows only the layout. The new Content property feeds the layout rather
			// than the base page.
			base.Content = _Layout;

			// Every property-changed handler checks this flag and calls Initialize before it
			// touches _Layout or _Shader.
			_Initialized = true;
		}

		private void OnCanShaderTogglePropertyChanged(bool oldValue, bool newValue)
		{
			if (!_Initialized)
			{
				Initialize();
			}

			if (newValue)
			{
				_Shader.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ToggleDropdown) });
			}
			else
			{
				_Shader.GestureRecognizers.Clear();
			}
		}

		private void OnContentPropertyChanged(View oldValue, View newValue)
		{
			if (!_Initialized)
			{
				Initialize();
			}

			// No point in having a content if there's no content
			if (newValue == null)
			{
				// A null Content leaves the layout unchanged, so the previous content stays on
				// screen.
				return;
			}

			// The whole child list is rebuilt to keep the order content, shade, dropdown.
			_Layout.Children.Clear();

			// Set content first to ensure it's rendering before the drawer gets rendered.
			if (newValue != null)
			{
				_Layout.Children.Add(
					newValue,
					Constraint.Constant(0),
					Constraint.Constant(0),
					Constraint.RelativeToParent(p => p.Width),
					Constraint.RelativeToParent(p => p.Height));
			}

			// The drawer itself is just a BoxView that holds a shading background.
			// to grey out the page below the actual drawer content. This BoxView
			// is invisible by default but becomes visible as it's animated.
			_Layout.Children.Add(
				_Shader,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent(p => p.Width),
				Constraint.RelativeToParent(p => p.Height));

			if (DropdownContent != null)
			{
				DropdownContent.IsEnabled = IsDropdownVisible;
				DropdownContent.TranslationY = IsDropdownVisible ? 0 : -_YOffset;
				_Layout.Children.Add(
					DropdownContent,
					Constraint.Constant(0),
					Constraint.Constant(0),
					Constraint.RelativeToParent(p => p.Width),
					Constraint.RelativeToParent(p => p.Height));
			}
		}

		private void OnDropdownContentPropertyChanged(View oldValue, View newValue)
		{
			if (!_Initialized)
			{
				Initialize();
			}

			// The old dropdown is removed and the new one is appended last, so it stays above the
			// shade.
			if (oldValue != null)
			{
				_Layout.Children.Remove(oldValue);
			}

			if (newValue != null)
			{
				newValue.IsEnabled = IsDropdownVisible;
				newValue.TranslationY = IsDropdownVisible ? 0 : -_YOffset;
				_Layout.Children.Add(
					newValue,
					Constraint.Constant(0),
					Constraint.Constant(0),
					Constraint.RelativeToParent(p => p.Width),
					Constraint.RelativeToParent(p => p.Height));
			}
		}

		/// <summary>
		/// Allows this instance to trigger reactions to the bound property
		/// IsDropdownVisible. The code you want to run is injected in overrides and
		/// as opposed to adding code directly here.
		/// </summary>
		/// <param name="oldValue">The previous value of the IsDropdownVisible.</param>
		/// <param name="newValue">The new value of the IsDropdownVisible.</param>
		protected virtual void OnDropdownVisiblePropertyChanged(bool oldValue, bool newValue)
		{
			if (!_Initialized)
			{
				Initialize();
			}

			// Animations run on the main thread. Running show or hide animations are cancelled
			// first so they do not compete.
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (DropdownContent != null)
				{
					// Enabled state changes at once, so a dropdown being hidden stops taking input
					// before it slides away.
					DropdownContent.IsEnabled = newValue;
					DropdownContent.CancelAnimations();
				}
				_Shader.CancelAnimations();

				// Showing makes the shade visible, fades it in and then slides the dropdown down.
				// Hiding runs the reverse order and sets IsVisible false only after the fade
				// reaches 0.
				if (newValue)
				{
					_Shader.IsVisible = newValue;
					await _Shader.FadeTo(ShadeOpacity, ShaderFadeDuration, Easing.CubicOut);

					if (DropdownContent != null)
					{
						await DropdownContent.TranslateTo(0, 0, DropdownMoveDuration, Easing.CubicOut);
					}

				}
				else
				{
					if (DropdownContent != null)
					{
						await DropdownContent.TranslateTo(0, -_YOffset, DropdownMoveDuration, Easing.CubicIn);
					}

					await _Shader.FadeTo(0, ShaderFadeDuration, Easing.CubicIn);
					_Shader.IsVisible = newValue;
				}
			});
		}

		/// <summary>
		/// Command to toggle the visible layer of the drawer.
		/// </summary>
		/// <param name="obj">connects to the command, bit of a hack to get this to work.</param>
		private void ToggleDropdown(object obj)
		{
			// This always sets false, so a tap on the shade only hides the dropdown. Because the
			// property is TwoWay, a bound source is updated too.
			IsDropdownVisible = false;
		}

		private double _YOffset;

		private RelativeLayout _Layout;

		private BoxView _Shader;

		private bool _Initialized;
	}
}
