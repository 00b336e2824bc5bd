using Android.App;
using Android.OS;
using Android.Provider;
using Microsoft.AppCenter.Analytics;
using SharedCore.Exceptions;
using SharedCore.Time;
using System;
using System.Collections.Generic;

namespace RalriTra.Time
{
    /// <summary>
    /// This class is a SharedCore native implementation of methods to check whether
    /// the device's Auto DateTime & Timezone feature is enabled or not
    /// </summary>
    public class NativeTime : INativeTime
    {
        /// <summary>
        /// Checks if the device's Date & Time is set to manual or automatic
        /// </summary>
        /// <returns>true if Automatic; false if Manual</returns>
        public bool IsSystemTimeAutomatic()
        {
            bool autoDatetimeIsEnabled = false;
            bool autoDatetimeZoneIsEnabled = false;
            int currentVersion = (int)Build.VERSION.SdkInt;

            // If API version is below 18, use Settings.System, otherwise use Settings.Global
            if (currentVersion >= 18)
            {
                autoDatetimeIsEnabled = Settings.Global.GetInt(Application.Context.ContentResolver, Settings.Global.AutoTime) == 1;
            }
            else
            {
                autoDatetimeIsEnabled = Settings.System.GetInt(Application.Context.ContentResolver, Settings.Global.AutoTime) == 1;
            }

            if (currentVersion >= 18)
            {
                autoDatetimeZoneIsEnabled = Settings.Global.GetInt(Application.Context.ContentResolver, Settings.Global.AutoTimeZone) == 1;
            }
            else
            {
                autoDatetimeZoneIsEnabled = Settings.System.GetInt(Application.Context.ContentResolver, Settings.Global.AutoTimeZone) == 1;
            }

            if (!autoDatetimeIsEnabled)
            {
                Analytics.TrackEvent("Device has Automatic Time Disabled", new Dictionary<string, string>());
            }
            if (!autoDatetimeZoneIsEnabled)
            {
                Analytics.TrackEvent("Device has Automatic Timezone Disabled", new Dictionary<string, string>());
            }

            return autoDatetimeIsEnabled && autoDatetimeZoneIsEnabled;
        }

        /// <summary>
        /// Setting the device's Date & Time to Automatic or Manual is not supported
        /// </summary>
        /// <param name="enabled">whether set to auto or manual</param>
        public bool SetSystemTimeAutomatic(bool enabled)
        {
            throw new NotSupportedException();
        }
    }
}
