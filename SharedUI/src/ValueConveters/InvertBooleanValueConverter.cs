/*
 * Binding converter that negates a bool in both directions, so a two-way binding round-trips. A
 * null or non-bool value makes the cast throw.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SharedUI.ValueConveters
{
    public class InvertBooleanValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return InvertBool((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return InvertBool((bool)value);
        }

        bool InvertBool(bool boolValue)
        {
            return !boolValue;
        }

    }
}
