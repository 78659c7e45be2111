/*
 * Display converter that turns an enum value into the Description of its field's first attribute,
 * or into the member name when the field has no attributes. Non-enum values pass through
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;

namespace TeachBoardEditor.ViewModel {
    public class LanguageConverter : IValueConverter
    {
        private string GetEnumDescription(Enum enumObj)
        {
            // The field is found by the value's name; for example, Color.Red looks up the field
            // named Red. Only the first attribute found is read.
            object[] attrs = enumObj.GetType().GetField(enumObj.ToString()).GetCustomAttributes(false);//get the attribute
            if (attrs.Length == 0)//not exits attribute
            {
                return enumObj.ToString();
            }
            return (attrs[0] as DescriptionAttribute).Description;//return the description
        }

        /// <summary>
        /// Enum の値の説明文を返す
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Enumの時は説明文を返す
            if (value is Enum)
            {
                return GetEnumDescription(value as Enum);
            }
            // Enumでない時は元のValueを返す
            else
                return value;
        }

        /// <summary>
        /// Convert と同じ値を返す
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack applies the same mapping, so an enum becomes its description and any
            // other value is returned as is.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
