using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLRANEX.App.Shared.Bindings
{
    /// <summary>
    /// Turns true into false and false into true, both ways; any other value counts as false.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
