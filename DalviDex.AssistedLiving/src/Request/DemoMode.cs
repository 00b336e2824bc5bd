/*
 * Supplies fixed device identifiers, which the registration request uses instead of the platform
 * identifier when the license key equals Trigger; each method returns one value on Android and
 * another on every other platform.
 */
using System;
using System.Net.NetworkInformation;
using SharedCore.Identification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalviDex.AssistedLiving.Request
{
    public class DemoMode : IUniqueDeviceIdentifier
    {
        public static readonly String Trigger = "DEMO-LICENSE-KEY-PLACEHOLDER";
        public string GetSecondaryDeviceIdentifier()
        {
            if (Device.RuntimePlatform == "Android")
            {
                return "FFFF1234AABB";
            }

            return "FFFF5678CCDD";
        }

        public string GetUniqueDeviceIdentifier()
        {
            if (Device.RuntimePlatform == "Android")
            {
                return "0123456789ABCDEF";
            }

            return "939502d6-376d-42c1-8e1b-f8ffd26496a7";
        }
    }
}
