using System;
using System.Globalization;
using System.Windows.Data;

namespace TB3_System.Controls
{
    /// <summary>
    /// true ⇔ false, both ways. The settings dialog binds the second radio button of a pair
    /// (right side, 1 column) to the same bool as the first one through it.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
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
