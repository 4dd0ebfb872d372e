/*
 * A list cell that shows a caption label beside a text entry and exposes the caption, entry text,
 * placeholder, colours and keyboard as bindable properties. The change callback of each property
 * runs UpdateCell, which pushes every value onto the label and the entry. Data therefore moves in
 * both directions only through EntryText. Every other property flows in one direction, into the
 * controls. GetValue reads the entry directly, and Reset clears it.
 */
namespace SOLRANEX.Forms.Templates.Views
{
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;

    public class SOLRANEXEntryCell : ViewCell
    {
        /// <summary>
        /// The caption text. Like every property here, its callback ignores the old and new values
        /// and rebuilds the whole cell.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(SOLRANEXEntryCell), null, BindingMode.TwoWay, null, delegate (BindableObject bindableObject, object oldValue, object newValue) {
            ((SOLRANEXEntryCell) bindableObject).UpdateCell();
        }, null, null, null);
        /// <summary>
        /// Bound OneWayToSource, unlike the other properties, which are TwoWay. Typed text sets it,
        /// and any change to it reruns UpdateCell, which copies it into the entry.
        /// </summary>
        public static readonly BindableProperty EntryTextProperty = BindableProperty.Create("EntryText", typeof(string), typeof(SOLRANEXEntryCell), null, BindingMode.OneWayToSource, null, delegate (BindableObject bindableObject, object oldValue, object newValue) {
            ((SOLRANEXEntryCell) bindableObject).UpdateCell();
        }, null, null, null);
        /// <summary>
        /// The hint the entry shows while it is empty. It defaults to null.
        /// </summary>
        public static readonly BindableProperty EntryPlaceholderProperty = BindableProperty.Create("EntryPlaceholder", typeof(string), typeof(SOLRANEXEntryCell), null, BindingMode.TwoWay, null, delegate (BindableObject bindableObject, object oldValue, object newValue) {
            ((SOLRANEXEntryCell) bindableObject).UpdateCell();
        }, null, null, null);
        /// <summary>
        /// Colours the caption label, not the entry; EntryTextColor colours the typed text.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(SOLRANEXEntryCell), Color.Black, BindingMode.TwoWay, null, delegate (BindableObject bindableObject, object oldValue, object newValue) {
            ((SOLRANEXEntryCell) bindableObject).UpdateCell();
        }, null, null, null);
        public static readonly BindableProperty EntryTextColorProperty = BindableProperty.Create("EntryTextColor", typeof(Color), typeof(SOLRANEXEntryCell), Color.Black, BindingMode.TwoWay, null, delegate (BindableObject bindableObject, object oldValue, object newValue) {
            ((SOLRANEXEntryCell) bindableObject).UpdateCell();
        }, null, null, null);
        /// <summary>
        /// Defaults to gray, while both text colours default to black.
        /// </summary>
        public static readonly BindableProperty EntryPlaceholderColorProperty = BindableProperty.Create("EntryPlaceholderColor", typeof(Color), typeof(SOLRANEXEntryCell), Color.Gray, BindingMode.TwoWay, null, delegate (BindableObject bindableObject, object oldValue, object newValue) {
            ((SOLRANEXEntryCell) bindableObject).UpdateCell();
        }, null, null, null);
        /// <summary>
        /// Defaults to Keyboard.Default. UpdateCell copies any other keyboard onto the entry.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(SOLRANEXEntryCell), Keyboard.Default, BindingMode.TwoWay, null, delegate (BindableObject bindableObject, object oldValue, object newValue) {
            ((SOLRANEXEntryCell) bindableObject).UpdateCell();
        }, null, null, null);
        /// <summary>
        /// Both controls are created in the constructor and only updated after that.
        /// </summary>
        private readonly Label MyLabel;
        private Xamarin.Forms.Entry MyEntry;

        public SOLRANEXEntryCell()
        {
            // Built from the bindable defaults: Text is null at this point, so the label starts
            // empty until a value is set.
            Label widget1 = new Label {
                MinimumWidthRequest = 75.0,
                FontSize = 20.0,
                Text = this.Text,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            this.MyLabel = widget1;
            // Starts with a gray placeholder, black text and the default keyboard, taken from the
            // property defaults.
            Xamarin.Forms.Entry widget2 = new Xamarin.Forms.Entry {
                Text = this.EntryText,
                TextColor = this.EntryTextColor,
                PlaceholderColor = this.EntryPlaceholderColor,
                Placeholder = this.EntryPlaceholder,
                Keyboard = this.Keyboard,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            this.MyEntry = widget2;
            // Typed text goes to EntryText, and from there to a bound source.
            this.MyEntry.TextChanged += (sender, e) => this.EntryText = e.NewTextValue;
            // The padding is 15 on the left and right and 2 on the top and bottom.
            StackLayout widget = new StackLayout {
                Padding = new Thickness(15.0, 2.0, 15.0, 2.0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            widget.Children.Add(this.MyLabel);
            widget.Children.Add(this.MyEntry);
            base.View = widget;
        }

        /// <summary>
        /// Reads the control's text rather than EntryText; after typing, the two match because each
        /// edit is copied across.
        /// </summary>
        public string GetValue() => 
            this.MyEntry.Text;

        public void Reset()
        {
            // Clearing the control clears EntryText too.
            this.MyEntry.Text = string.Empty;
        }

        /// <summary>
        /// Any single property change rewrites every control setting, including the entry text,
        /// which EntryText already holds as typed.
        /// </summary>
        private void UpdateCell()
        {
            this.MyLabel.Text = this.Text;
            this.MyLabel.TextColor = this.TextColor;
            // After typing, this writes back the text the entry already holds. A bindable property
            // set to the value it already has raises no change, so TextChanged does not fire again
            // and the loop from entry to EntryText and back stops here.
            this.MyEntry.Text = this.EntryText;
            this.MyEntry.Placeholder = this.EntryPlaceholder;
            this.MyEntry.TextColor = this.EntryTextColor;
            this.MyEntry.PlaceholderColor = this.EntryPlaceholderColor;
            this.MyEntry.Keyboard = this.Keyboard;
        }

        public string EntryPlaceholder
        {
            get => 
                ((string) base.GetValue(EntryPlaceholderProperty));
            set => 
                base.SetValue(EntryPlaceholderProperty, value);
        }

        public Color EntryPlaceholderColor
        {
            get => 
                ((Color) base.GetValue(EntryPlaceholderColorProperty));
            set => 
                base.SetValue(EntryPlaceholderColorProperty, value);
        }

        /// <summary>
        /// With OneWayToSource, a bound source receives what was typed, but values set on the
        /// source are not pushed into the cell.
        /// </summary>
        public string EntryText
        {
            get => 
                ((string) base.GetValue(EntryTextProperty));
            set => 
                base.SetValue(EntryTextProperty, value);
        }

        public Color EntryTextColor
        {
            get => 
                ((Color) base.GetValue(EntryTextColorProperty));
            set => 
                base.SetValue(EntryTextColorProperty, value);
        }

        public Keyboard Keyboard
        {
            get => 
                ((Keyboard) base.GetValue(KeyboardProperty));
            set => 
                base.SetValue(KeyboardProperty, value);
        }

        public string Text
        {
            get => 
                ((string) base.GetValue(TextProperty));
            set => 
                base.SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => 
                ((Color) base.GetValue(TextColorProperty));
            set => 
                base.SetValue(TextColorProperty, value);
        }
    }
}
