using System;
using System.Windows;
using System.Windows.Data;

namespace TeachBoardEditor.ViewModel {
    /// <summary>
    /// Binds radio-button style choices: each control's parameter names one enum member.
    /// </summary>
    public class EncodingConverter : IValueConverter {
        /// <summary>
        /// Enum値がパラメータの値と一致するかを返す
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            var parameterString = parameter as string;
            if(parameterString == null) {
                return DependencyProperty.UnsetValue;
            }

            // A parameter that is not a member name gives UnsetValue rather than an exception.
            if(!Enum.IsDefined(value.GetType(), parameterString)) {
                return DependencyProperty.UnsetValue;
            }

            return (Enum.Parse(value.GetType(), parameterString).Equals(value));
        }

        /// <summary>
        /// 選択状態からパラメータのEnum値を返す
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            var parameterString = parameter as string;
            // value must be a bool; any other type throws here.
            var isChecked = (bool)value;
            // An unchecked control leaves the source alone; the newly checked one sets it.
            if(!isChecked) {
                return Binding.DoNothing;
            }
            if(parameterString == null) {
                try {
                    // Without a parameter the control maps back to the member whose value is zero.
                    return Enum.Parse(targetType, "0");
                } catch(Exception) {

                    return DependencyProperty.UnsetValue;
                }
            }
            return Enum.Parse(targetType, parameterString);
        }
    }
}
