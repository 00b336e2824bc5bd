/*
 * One-way converter that cuts a string to at most the int passed as parameter, e.g. "Hello" with 3
 * gives "Hel". Other values, or a non-int parameter, pass through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SharedUI.ValueConveters
{
    public class SubstringValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is string text && parameter is int count)
            {
                if(text.Length > count)
                {
                    return text.Substring(0, count);
                }
                return text;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
