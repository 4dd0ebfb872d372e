using System.Text;
using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls
{
    /// <summary>
    /// Entry that formats its text with FormatMask while ShouldReactToTextChanges is true. In the
    /// mask '#' takes a digit, 'A' a letter and 'C' a letter or digit; any other mask character
    /// is written as it is. Text longer than the mask is cut. For example "##-##" turns "1234"
    /// into "12-34".
    /// </summary>
    public class ExEntry : Entry
    {
        public static readonly BindableProperty FormatMaskProperty = BindableProperty.Create(
                nameof(FormatMask),
                typeof(string),
                typeof(ExEntry));

        public static readonly BindableProperty ShouldReactToTextChangesProperty = BindableProperty.Create(
                nameof(ShouldReactToTextChanges),
                typeof(bool),
                typeof(ExEntry),
                true);

        public ExEntry()
        {
            TextChanged += _OnTextChanged;
        }

        public string FormatMask
        {
            get { return (string)GetValue(FormatMaskProperty); }
            set { SetValue(FormatMaskProperty, value); }
        }

        public bool ShouldReactToTextChanges
        {
            get { return (bool)GetValue(ShouldReactToTextChangesProperty); }
            set { SetValue(ShouldReactToTextChangesProperty, value); }
        }

        private void _OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!ShouldReactToTextChanges || string.IsNullOrEmpty(FormatMask) || string.IsNullOrEmpty(e.NewTextValue))
                return;

            var masked = _ApplyMask(FormatMask, e.NewTextValue);
            // Setting the masked text raises this handler again, and then the text is unchanged.
            if (masked != e.NewTextValue)
                Text = masked;
        }

        private static string _ApplyMask(string mask, string text)
        {
            var result = new StringBuilder();
            var m = 0;
            foreach (var c in text)
            {
                // Literals are written until the next slot, or taken from the text when typed.
                while (m < mask.Length && !_IsSlot(mask[m]) && mask[m] != c)
                    result.Append(mask[m++]);
                if (m >= mask.Length)
                    break;
                if (!_IsSlot(mask[m]) || _Accepts(mask[m], c))
                {
                    result.Append(c);
                    m++;
                }
            }
            return result.ToString();
        }

        private static bool _IsSlot(char maskChar)
        {
            return maskChar == '#' || maskChar == 'A' || maskChar == 'C';
        }

        private static bool _Accepts(char maskChar, char c)
        {
            switch (maskChar)
            {
                case '#':
                    return char.IsDigit(c);
                case 'A':
                    return char.IsLetter(c);
                default:
                    return char.IsLetterOrDigit(c);
            }
        }
    }
}
