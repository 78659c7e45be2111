/*
 * Value converter, also usable directly as a XAML markup extension, that negates booleans in both
 * directions and passes any other value through unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace TeachBoardEditor.ViewModel {
    public class BoolConverter : MarkupExtension, IValueConverter {
        /// <summary>
        /// XAML 内のオブジェクトとして自身を返す
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // Returning itself lets XAML use the converter inline without declaring it as a
            // resource.
            return this;
        }

        /// <summary>
        /// Value の値を反転した値を返す
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // boolの時は反転した値を返す
            if(value is bool) {
                return(!(bool)value);
            }
            // boolでない時は元のValueを返す
            else
                return value;
        }

        /// <summary>
        /// Value の値を反転した値を返す
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Negation is its own inverse, so converting back reuses Convert: true yields false
            // and false yields true either way.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
