using System;
using System.Globalization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedUI;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls.BindingConverters
{
    /// <summary>
    /// Maps a lock battery status to an icon in the given colour: a question mark for an unknown
    /// status, a battery warning for every other.
    /// </summary>
    public class BatteryStatusImageConverter : IValueConverter
    {
        private readonly Color color;

        public BatteryStatusImageConverter(Color color)
        {
            this.color = color;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is BatteryStatus batteryStatus))
            {
                return null;
            }

            return SharedControls.LoadIconAsSource(batteryStatus == BatteryStatus.Unknown ? "\ue95f" : "\ue90c", color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
