/*
 * A single-row Grid of equal-width ToggleButtons, one per string in ItemsSource, where
 * SelectedIndex marks the button that is on. Group colors, font size and stickiness are copied
 * onto the buttons when they are built and again whenever those group values change. A click
 * reaches the group through each button's Toggled event. The handler clears the other buttons and
 * sets SelectedIndex, whose callback turns the chosen button on and recomputes stickiness. While
 * ItemsSource raises collection events, an Add appends buttons and a Reset removes all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Templates.Inputs.Toggle
{
	public class ToggleButtonGroup : ContentView
    {
        public static readonly BindableProperty ActiveBackgroundColorProperty = BindableProperty.Create( "ActiveBackgroundColor", typeof( Color ), typeof( ToggleButtonGroup ), Color.White, BindingMode.OneWay, null,
        ( bindableObject, oldValue, newValue ) =>
        {
            var self = ( ToggleButtonGroup ) bindableObject;
            self.UpdateToggleColors();
        } );

        public static readonly BindableProperty ActiveTextColorProperty = BindableProperty.Create( "ActiveTextColor", typeof( Color ), typeof( ToggleButtonGroup ), Color.Black, BindingMode.OneWay, null,
        ( bindableObject, oldValue, newValue ) =>
        {
            var self = ( ToggleButtonGroup ) bindableObject;
            self.UpdateToggleColors();
        } );

        /// <summary>
        /// Declared as int with a default of 15; it is widened to double when copied to each
        /// button's FontSize.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create( "FontSize", typeof( int ), typeof( ToggleButtonGroup ), 15, BindingMode.OneWay, null,
        ( bindableObject, oldValue, newValue ) =>
        {
            var self = ( ToggleButtonGroup ) bindableObject;
            self.UpdateFontSizes();
        } );

        public static readonly BindableProperty InActiveBackgroundColorProperty = BindableProperty.Create( "InActiveBackgroundColor", typeof( Color ), typeof( ToggleButtonGroup ), Color.White, BindingMode.OneWay, null, 
        ( bindableObject, oldValue, newValue ) =>
        {
            var self = ( ToggleButtonGroup ) bindableObject;
            self.UpdateToggleColors();
        } );

        public static readonly BindableProperty InActiveTextColorProperty = BindableProperty.Create( "InActiveTextColor", typeof( Color ), typeof( ToggleButtonGroup ), Color.Gray, BindingMode.OneWay, null,
            ( bindableObject, oldValue, newValue ) =>
            {
                var self = ( ToggleButtonGroup ) bindableObject;
                self.UpdateToggleColors();
            } );

        /// <summary>
        /// defaultValueCreator gives each group its own empty ObservableCollection, which the
        /// constructor can subscribe to. The CLR setter is private, so other code sets this through
        /// ItemsSourceProperty, by SetValue or a binding.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create( "ItemsSource", typeof( IList<string> ), typeof( ToggleButtonGroup ), null, BindingMode.OneWay, null,
            ( bindable, oldValue, newValue ) =>
            {
                var self = ( ToggleButtonGroup ) bindable;
                // The group stops following the collection it no longer shows.
                if ( oldValue is INotifyCollectionChanged )
                    ( ( INotifyCollectionChanged ) oldValue ).CollectionChanged -= self.ItemSourceCollectionChanged;
                self.ItemsSourceChanged();
            }, defaultValueCreator: bindable => new ObservableCollection<string>() );

		/// <summary>
		/// Defaults to 0, so the first button built starts on. TwoWay, so a selection made by
		/// clicking reaches a bound source.
		/// </summary>
		public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create( "SelectedIndex", typeof( int ), typeof( ToggleButtonGroup ), 0, BindingMode.TwoWay, null,
			( bindable, oldValue, newValue ) =>
			{
				var self = ( ToggleButtonGroup ) bindable;
				self.UpdateSelectedIndex( ( int ) oldValue, ( int ) newValue );
			} );

		/// <summary>
		/// Defaults to true: the selected button ignores clicks, so one button stays on, as with
		/// radio buttons. When false, clicking the selected button turns it off without changing
		/// SelectedIndex.
		/// </summary>
		public static readonly BindableProperty StickyToggleProperty = BindableProperty.Create( "StickyToggle", typeof( bool ), typeof( ToggleButtonGroup ), true, BindingMode.OneWay, null,
			( bindable, oldValue, newValue ) =>
			{
				var self = ( ToggleButtonGroup ) bindable;
				self.UpdateStickyToggle();
			} );


		/// <summary>
		/// Kept in step with the grid children: entry i is the button in column i, built from item
		/// i.
		/// </summary>
		protected List<ToggleButton> _Buttons;
		private Grid _Layout;

            
        public ToggleButtonGroup()
        {
			_Buttons = new List<ToggleButton>();

            _Layout = new Grid();
            // A single star-height row makes the buttons fill the group's height.
            _Layout.RowDefinitions.Add( new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) } );

            // Reading ItemsSource here runs defaultValueCreator, so the subscription attaches to
            // the group's own default collection.
            if ( ItemsSource is INotifyCollectionChanged )
                ( ( INotifyCollectionChanged ) ItemsSource ).CollectionChanged += ItemSourceCollectionChanged;

            Content = _Layout;
        }

        public IList<string> ItemsSource 
        {
            get { return ( IList<string> ) GetValue( ItemsSourceProperty ); }
            private set { SetValue( ItemsSourceProperty, value ); }
        }

        public int FontSize
        {
            get { return ( int ) GetValue( FontSizeProperty ); }
            set { SetValue( FontSizeProperty, value ); }
        }

        public int SelectedIndex
        {
            get { return ( int ) GetValue( SelectedIndexProperty ); }
            set { SetValue( SelectedIndexProperty, value ); }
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

        public bool StickyToggle
        {
            get { return ( bool ) GetValue( StickyToggleProperty ); }
            set { SetValue( StickyToggleProperty, value ); }
        }

		/// <summary>
		/// Only updates existing buttons; buttons built later get the current value from
		/// GenerateButton.
		/// </summary>
		protected void UpdateFontSizes()
		{
			foreach ( var button in _Buttons )
				button.FontSize = FontSize;
		}

		protected void UpdateToggleColors()
		{
			foreach ( var button in _Buttons )
			{
				button.ActiveTextColor = ActiveTextColor;
				button.InActiveTextColor = InActiveTextColor;
				button.ActiveBackgroundColor = ActiveBackgroundColor;
				button.InActiveBackgroundColor = InActiveBackgroundColor;
			}
		}  
        
        /// <summary>
        /// Rebuilds everything from ItemsSource. For example, with items A, B and C, SelectedIndex
        /// 1 and StickyToggle true, B is built on and sticky, while A and C are built off and not
        /// sticky.
        /// </summary>
        public void ItemsSourceChanged()
        {
			_Buttons.Clear();
            _Layout.Children.Clear();
            _Layout.ColumnDefinitions.Clear();

			int index = 0;
            foreach ( var item in ItemsSource )
            {
                _Layout.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) } );

                var button = GenerateButton( item );
                button.IsToggled = SelectedIndex == index;
				button.StickyToggle = SelectedIndex == index && StickyToggle;
				button.Toggled += Toggled;
                _Layout.Children.Add( button, index, 0 );
				_Buttons.Add( button );

                index++;
            }

            // Unsubscribed first, so a rebuild of the same collection follows it only once.
            if ( ItemsSource is INotifyCollectionChanged )
                ( ( INotifyCollectionChanged ) ItemsSource ).CollectionChanged -= ItemSourceCollectionChanged;
            if ( ItemsSource is INotifyCollectionChanged )
                ( ( INotifyCollectionChanged ) ItemsSource ).CollectionChanged += ItemSourceCollectionChanged;
        }


        private void ItemSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            switch ( e.Action )
            {
                case NotifyCollectionChangedAction.Add:
                    // New buttons continue after the existing columns. With three buttons, one
                    // added item goes into column 3 and is on only if SelectedIndex is 3.
                    var startIndex = _Layout.Children.Count;

                    foreach (var item in e.NewItems)
                    {
                        _Layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength( 1, GridUnitType.Star ) });

                        var button = this.GenerateButton( (string) item );
						button.IsToggled = SelectedIndex == startIndex;
						button.StickyToggle = SelectedIndex == startIndex && StickyToggle;
						button.Toggled += Toggled;
                        _Layout.Children.Add( button, startIndex, 0 );
						_Buttons.Add( button );

                        startIndex++;
                    }

                    break;
                // ObservableCollection.Clear raises Reset. This removes every button but leaves
                // SelectedIndex unchanged. Remove, Replace and Move match no case and leave the
                // buttons unchanged.
                case NotifyCollectionChangedAction.Reset:
                    _Buttons.Clear();
                    _Layout.Children.Clear();
                    _Layout.ColumnDefinitions.Clear();
                    break;
            }
        }

		/// <summary>
		/// Copies the group's current font size and colors; callers set IsToggled and StickyToggle.
		/// </summary>
		private ToggleButton GenerateButton( string text )
        {
			return new ToggleButton()
			{
				Text = text,
				FontSize = FontSize,
				ActiveTextColor = ActiveTextColor,
				ActiveBackgroundColor = ActiveBackgroundColor,
				InActiveTextColor = InActiveTextColor,
				InActiveBackgroundColor = InActiveBackgroundColor
			};
        }

        /// <summary>
        /// A new index outside the item range, such as -1 or the item count, is stored but changes
        /// no button. The old index is checked against _Buttons before its button is turned off.
        /// </summary>
        private void UpdateSelectedIndex( int oldValue, int newValue )
        {
			if ( newValue >= 0 && newValue < ItemsSource.Count )
			{
				if ( oldValue >= 0 && oldValue < _Buttons.Count )
					_Buttons[oldValue].IsToggled = false;
				_Buttons[newValue].IsToggled = true;
				UpdateStickyToggle();
			}
        }

		/// <summary>
		/// Only the button at SelectedIndex can be sticky, and only when the group is sticky.
		/// </summary>
		private void UpdateStickyToggle()
		{
			var index = 0;
			foreach ( var button in _Buttons )
			{
				button.StickyToggle = SelectedIndex == index && StickyToggle;
				index++;
			}
		}

		/// <summary>
		/// Runs after the clicked button has flipped itself. For example, with three buttons and
		/// SelectedIndex 0, clicking button 2 turns it on, clears buttons 0 and 1, then sets
		/// SelectedIndex to 2. That triggers UpdateSelectedIndex and recomputes stickiness. If the
		/// index already matches, no callback runs.
		/// </summary>
		private void Toggled( ToggleButton sender, EventArgs e )
		{
			// Locks the clicked button right away when the group is sticky, before the loop clears
			// stickiness on every other button.
			sender.StickyToggle = StickyToggle;

			var index = 0;
			foreach ( var button in _Buttons )
			{
				if ( !button.Equals( sender ) )
				{
					button.StickyToggle = false;
					button.IsToggled = false;
				}
				else
				{
					SelectedIndex = index;
				}

				index++;
			}

		}
    }
}
