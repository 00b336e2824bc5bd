// Stands in for the Android API (Mono.Android): Android.Net.Wifi.WifiManager. This machine has no
// Wi-Fi: it is disabled, its scan finds nothing and it is connected to no network; its locks are
// held and released as asked.
using System.Collections.Generic;

namespace Android.Net.Wifi
{
    public enum SupplicantState
    {
        Disconnected = 1
    }

    public sealed class WifiManager : Java.Lang.Object
    {
        internal WifiManager()
        {
        }

        public bool IsWifiEnabled => false;

        public IList<ScanResult> ScanResults => new List<ScanResult>();

        public WifiInfo ConnectionInfo => new WifiInfo();

        public WifiLock CreateWifiLock(WifiMode lockType, string tag)
        {
            return new WifiLock(tag);
        }

        public sealed class WifiLock : global::Stubs.Android.HeldLock
        {
            internal WifiLock(string tag) : base(tag)
            {
            }
        }
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult()
        {
        }

        public string Bssid { get; }

        public string Ssid { get; }

        public int Level { get; }

        public int Frequency { get; }
    }

    /// <summary>
    /// The connection of no network, with Android's values for it.
    /// </summary>
    public sealed class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo()
        {
        }

        public string SSID => "<unknown ssid>";

        public string BSSID => "02:00:00:00:00:00";

        public int Rssi => -127;

        public int Frequency => -1;

        public bool HiddenSSID => false;

        public int LinkSpeed => -1;

        public SupplicantState SupplicantState => SupplicantState.Disconnected;
    }
}
