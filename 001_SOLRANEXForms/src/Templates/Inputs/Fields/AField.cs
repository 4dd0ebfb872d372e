/*
 * An abstract ContentView that shows a caption Label inside a StackLayout and declares a typed,
 * two-way Value for subclasses to implement. The label's font, alignment and text and the layout's
 * orientation are bindable properties; each change is copied onto the child controls. The
 * protected _Layout and _Label let subclasses add or restyle children. Changes to Value reach
 * subclasses only through OnValuePropertyChanged, and subclasses decide how their Value property
 * uses ValueProperty.
 */
using Xamarin.Forms;

namespace SOLRANEX.Forms.Templates.Inputs.Fields
{
    public abstract class AField<T> : ContentView
    {
        /// <summary>
        /// Defaults are copied from Label so an unset field looks like a plain Label. Each change,
        /// whether from a setter, markup, a style or a binding, is pushed onto _Label or _Layout.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create( "FontAttributes", typeof( FontAttributes ), typeof( AField<T> ), Label.FontAttributesProperty.DefaultValue, propertyChanged: ( bindable, oldValue, newValue ) => ( ( AField<T> ) bindable )._Label.FontAttributes = ( FontAttributes ) newValue );

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create( "FontSize", typeof( double ), typeof( AField<T> ), Label.FontSizeProperty.DefaultValue, propertyChanged: ( bindable, oldValue, newValue ) => ( ( AField<T> ) bindable )._Label.FontSize = ( double ) newValue );

        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create( "HorizontalTextAlignment", typeof( TextAlignment ), typeof( AField<T> ), Label.HorizontalTextAlignmentProperty.DefaultValue, propertyChanged: ( bindable, oldValue, newValue ) => ( ( AField<T> ) bindable )._Label.HorizontalTextAlignment = ( TextAlignment ) newValue );

        /// <summary>
        /// Vertical by default, so the label sits above any later child of _Layout; Horizontal puts
        /// them side by side.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create( "Orientation", typeof( StackOrientation ), typeof( AField<T> ), StackOrientation.Vertical, propertyChanged: ( bindable, oldValue, newValue ) => ( ( AField<T> ) bindable )._Layout.Orientation = ( StackOrientation ) newValue );

        public static readonly BindableProperty TextProperty = BindableProperty.Create( "Text", typeof( string ), typeof( AField<T> ), Label.TextProperty.DefaultValue, propertyChanged: ( bindable, oldValue, newValue ) => ( ( AField<T> ) bindable )._Label.Text = ( string ) newValue );

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create( "TextColor", typeof( Color ), typeof( AField<T> ), Label.TextColorProperty.DefaultValue, propertyChanged: ( bindable, oldValue, newValue ) => ( ( AField<T> ) bindable )._Label.TextColor = ( Color ) newValue );

        /// <summary>
        /// Defaults to default(T). TwoWay, so a subclass that sets ValueProperty also updates a
        /// bound source. The callback casts both values to T and forwards them to
        /// OnValuePropertyChanged.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create( "Value", typeof( T ), typeof( AField<T> ), default(T), BindingMode.TwoWay, null,
			( bindable, oldValue, newValue ) =>
			{
				var self = ( AField<T> ) bindable;
				self.OnValuePropertyChanged( ( T ) oldValue, ( T ) newValue );
			} );

        protected StackLayout _Layout;
        protected Label _Label;

        /// <summary>
        /// The label is updated both by the property's change callback, when the value differs, and
        /// by the direct assignment after SetValue.
        /// </summary>
        public FontAttributes FontAttributes { get { return ( FontAttributes ) GetValue( FontAttributesProperty ); } set { SetValue( FontAttributesProperty, value ); _Label.FontAttributes = value; } }

        public double FontSize {  get { return ( double ) GetValue( FontSizeProperty ); } set { SetValue( FontSizeProperty, value ); _Label.FontSize = value; } }

        public TextAlignment HorizontalTextAlignment { get { return ( TextAlignment ) GetValue( HorizontalTextAlignmentProperty ); } set { SetValue( HorizontalTextAlignmentProperty, value ); _Label.HorizontalTextAlignment = value; } }

        public StackOrientation Orientation { get { return ( StackOrientation ) GetValue( OrientationProperty ); } set { SetValue( OrientationProperty, value ); _Layout.Orientation = value; } }

        public string Text { get { return ( string ) GetValue( TextProperty ); } set { SetValue( TextProperty, value ); _Label.Text = value; } }

        public Color TextColor { get { return ( Color ) GetValue( TextColorProperty ); } set { SetValue( TextColorProperty, value ); _Label.TextColor = value; } }

        public abstract T Value { get; set; }

        /// <summary>
        /// Set once by the constructor; the private setter leaves subclasses read-only access.
        /// </summary>
        protected string _ID { get; private set; }


        /// <summary>
        /// The setters and change callbacks all dereference _Label or _Layout, so both are created
        /// here before Content is assigned.
        /// </summary>
        public AField( string id )
        {
            _ID = id;

            _Label = new Label() 
            { 
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Spacing puts a 3-unit gap between the label and any child added after it.
            _Layout = new StackLayout() { Spacing = 3 };
            _Layout.Children.Add( _Label );

            Content = _Layout;
        }

		/// <summary>
		/// Runs from ValueProperty's callback, which Xamarin.Forms raises only when the new value
		/// differs from the old one.
		/// </summary>
		protected abstract void OnValuePropertyChanged( T oldValue, T newValue );
    }
}
