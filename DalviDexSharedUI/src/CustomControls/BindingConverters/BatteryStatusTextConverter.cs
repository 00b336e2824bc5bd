/*
 * Turns a bound BatteryStatus into a localized SharedResource string for labels that show a lock's
 * battery state, and works in one direction only.
 */
using System;
using System.Globalization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedResources.Resources;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls.BindingConverters
{
    /// <summary>
    /// Maps a lock battery status to the text telling the user about it.
    /// </summary>
    public class BatteryStatusTextConverter : IValueConverter
    {
        public enum TextMode
        {
            Lock
        }

        /// <summary>
        /// Lock is the only mode, so the texts are the lock battery texts.
        /// </summary>
        public BatteryStatusTextConverter(TextMode mode)
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or any value that is not a BatteryStatus gives an empty string rather
            // than null, so a bound label just shows nothing.
            if (!(value is BatteryStatus batteryStatus))
            {
                return string.Empty;
            }

            switch (batteryStatus)
            {
                case BatteryStatus.Normal:
                    return SharedResource.TextAppInfoBatteryNormal;
                case BatteryStatus.Low:
                    // Low has no text of its own and shows the reminder to replace the battery.
                    return SharedResource.TextAppInfoMakeSureToReplaceBattery;
                case BatteryStatus.Critical:
                    return SharedResource.TextAppInfoBatteryCritical;
                case BatteryStatus.Acute:
                    return SharedResource.TextAppInfoBatteryAcute;
                case BatteryStatus.Discharged:
                    // Discharged reuses the header text of the discharged-lock popup.
                    return SharedResource.TextLockDischargedHeader;
                // Unknown, and any value not listed above, gets the generic unknown text.
                default:
                    return SharedResource.TextGenericUnknown;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported, so a binding that writes back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
