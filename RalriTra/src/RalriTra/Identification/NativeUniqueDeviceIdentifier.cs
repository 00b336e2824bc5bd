/*
 * Supplies two device identifiers. The primary one is the Android secure-settings ID, upper-cased.
 * The secondary one is the Bluetooth address with its colons removed, or an empty string when no
 * address can be read.
 */
using System;
using Android.App;
using Android.OS;
using Android.Provider;
using SharedCore.Helpers;
using SharedCore.Identification;
using SharedCore.Logging;
using Android.Bluetooth;
using Xamarin.Essentials;
using static SharedCore.Device.SharedEssentials;

namespace RalriTra.Identification
{
    public class NativeUniqueDeviceIdentifier : IUniqueDeviceIdentifier
    {
        /// <summary>
        /// Reads the ANDROID_ID secure setting through the application context's content resolver,
        /// logs it, and returns it upper-cased.
        /// </summary>
        public string GetUniqueDeviceIdentifier()
        {
            string identifier = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId).GetValue();

            Logger.Debug("NativeUniqueDeviceIdentifier", "Getting Android-native unique identifier :" + identifier, "GetUniqueDeviceIdentifier");

            return identifier.ToUpper();
        }

        public string GetSecondaryDeviceIdentifier()
        {
            return GetLocalAddress();
        }

        private string GetLocalAddress()
        {
            // Virtual devices get an empty secondary identifier without any Bluetooth lookup.
            if (GetDeviceInfo.DeviceType == DeviceType.Virtual)
                return string.Empty;

            string blueToothAddress = string.Empty;
            // From API 23 (M) the address comes from the bluetooth_address secure setting. Older
            // versions ask the default adapter, which is null on devices without Bluetooth and
            // then leaves the address empty.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                blueToothAddress = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, "bluetooth_address").GetValue();
            }
            else
            {
                BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                if (bluetoothAdapter != null) blueToothAddress = bluetoothAdapter.Address.GetValue();
            }

            if (string.IsNullOrWhiteSpace(blueToothAddress))
                return string.Empty;

            // Remove colon characters, keeping a MAC-based unique identifier.
            return blueToothAddress.Replace(":", "");
        }
    }
}
