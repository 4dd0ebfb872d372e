/*
 * A Button with an on/off state that it shows by switching between an active and an inactive pair
 * of text and background colors. A click flips IsToggled unless StickyToggle is set, and then
 * raises Toggled. Any change to IsToggled or to one of the four colors runs UpdateToggle, which
 * repaints from the current values.
 */
using System;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Templates.Inputs.Toggle
{
	public class ToggleButton : Button
	{
		/// <summary>
		/// Any change repaints the button, whether it comes from a click or from code. Toggled is
		/// raised only for clicks. TwoWay, so a click also reaches a bound source.
		/// </summary>
		public static readonly BindableProperty IsToggledProperty = BindableProperty.Create( "IsToggled", typeof( bool ), typeof( ToggleButton ), false, BindingMode.TwoWay, null,
			( bindableObject, oldValue, newValue ) =>
			{
				var self = ( ToggleButton ) bindableObject;
				self.UpdateToggle();
			} );

		/// <summary>
		/// While true, clicks do nothing and Toggled is not raised; code can still set IsToggled.
		/// </summary>
		public static readonly BindableProperty StickyToggleProperty = BindableProperty.Create( "StickyToggle", typeof( bool ), typeof( ToggleButton ), false, BindingMode.OneWay );


		public static readonly BindableProperty ActiveTextColorProperty = BindableProperty.Create( "ActiveTextColor", typeof( Color ), typeof( ToggleButton ), Color.Black, BindingMode.OneWay, null,
		( bindableObject, oldValue, newValue ) =>
		{
			var self = ( ToggleButton ) bindableObject;
			self.UpdateToggle();
		} );

		public static readonly BindableProperty ActiveBackgroundColorProperty = BindableProperty.Create( "ActiveBackgroundColor", typeof( Color ), typeof( ToggleButton ), Color.White, BindingMode.OneWay, null,
		( bindableObject, oldValue, newValue ) =>
		{
			var self = ( ToggleButton ) bindableObject;
			self.UpdateToggle();
		} );

		public static readonly BindableProperty InActiveTextColorProperty = BindableProperty.Create( "InActiveTextColor", typeof( Color ), typeof( ToggleButton ), Color.Gray, BindingMode.OneWay, null,
		( bindableObject, oldValue, newValue ) =>
		{
			var self = ( ToggleButton ) bindableObject;
			self.UpdateToggle();
		} );

		public static readonly BindableProperty InActiveBackgroundColorProperty = BindableProperty.Create( "InActiveBackgroundColor", typeof( Color ), typeof( ToggleButton ), Color.White, BindingMode.OneWay, null,
		( bindableObject, oldValue, newValue ) =>
		{
			var self = ( ToggleButton ) bindableObject;
			self.UpdateToggle();
		} );


		/// <summary>
		/// The sender is typed as ToggleButton, so handlers can read its state without casting.
		/// </summary>
		public delegate void ToggledDelegate( ToggleButton sender, EventArgs e );

		public event ToggledDelegate Toggled;


		/// <summary>
		/// Change callbacks do not run for default values, so the initial colors are applied here.
		/// With every default, IsToggled is false, giving gray text on white.
		/// </summary>
		public ToggleButton()
		{
			Clicked += ToggleButton_Clicked;

			TextColor = IsToggled ? ActiveTextColor : InActiveTextColor;
			BackgroundColor = IsToggled ? ActiveBackgroundColor : InActiveBackgroundColor;
		}


		/// <summary>
		/// IsToggled is flipped before Toggled is raised, so handlers read the new state. A sticky
		/// button returns without flipping or raising.
		/// </summary>
		protected void ToggleButton_Clicked( object sender, EventArgs e )
		{
			if ( !StickyToggle  )
			{
				IsToggled = !IsToggled;

				if ( Toggled != null )
					Toggled( this, e );
			}
		}


		public bool IsToggled
		{
			get { return ( bool ) GetValue( IsToggledProperty ); }
			set { SetValue( IsToggledProperty, value ); }
		}

		public bool StickyToggle
		{
			get { return ( bool ) GetValue( StickyToggleProperty ); }
			set { SetValue( StickyToggleProperty, value ); }
		}


		public Color ActiveTextColor
		{
			get { return ( Color ) GetValue( ActiveTextColorProperty ); }
			set { SetValue( ActiveTextColorProperty, value ); }
		}

		public Color ActiveBackgroundColor
		{
			get { return ( Color ) GetValue( ActiveBackgroundColorProperty ); }
			set { SetValue( ActiveBackgroundColorProperty, value ); }
		}

		public Color InActiveTextColor
		{
			get { return ( Color ) GetValue( InActiveTextColorProperty ); }
			set { SetValue( InActiveTextColorProperty, value ); }
		}

		public Color InActiveBackgroundColor
		{
			get { return ( Color ) GetValue( InActiveBackgroundColorProperty ); }
			set { SetValue( InActiveBackgroundColorProperty, value ); }
		}


		/// <summary>
		/// Called from the IsToggled callback and from each color callback, so every color change
		/// takes effect at once in the current state.
		/// </summary>
		protected void UpdateToggle()
		{
			TextColor = IsToggled ? ActiveTextColor : InActiveTextColor;
			BackgroundColor = IsToggled ? ActiveBackgroundColor : InActiveBackgroundColor;
		}
	}
}
