/*
 * Builds a WifiInformation snapshot from the Android Wi-Fi system service: whether Wi-Fi is on,
 * every access point in the latest scan results, and details of the network the device is attached
 * to. Each scan result becomes a WifiNetwork whose channel and frequency class come from
 * NetworkHelper. The scanned channels are collected so the current network's channel can be
 * checked against them. Nothing is cached, so each Analyze call queries the service again.
 */
using SharedCore;
using SharedCore.Connection;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using System.Collections.Generic;

namespace RalriTra.Connection
{
    class AndroidWifiAnalyzer : IWifiAnalyzer
    {
        public bool IsSupported { get { return true; } }

        public WifiInformation Analyze()
        {
            var wifiManager = (global::Android.Net.Wifi.WifiManager)global::Android.App.Application.Context.GetSystemService(global::Android.App.Application.WifiService);
            // Without the service an empty WifiInformation is returned instead of null, so callers
            // always receive an object.
            if (wifiManager == null)
                return new WifiInformation();

            var wifiInfo = new WifiInformation();
            wifiInfo.IsEnabled = wifiManager.IsWifiEnabled;

            var surroundingNetworks = wifiManager.ScanResults;
            var currentNetwork = wifiManager.ConnectionInfo;

            // Holds one channel per scan result, with duplicates kept, so CountConcurrentChannels
            // sees every access point on a channel.
            var surroundingChannels = new List<int>();
            var surroundingWlans = new List<WifiNetwork>();

            if (surroundingNetworks != null)
            {
                foreach (var surroundingNetwork in surroundingNetworks)
                {
                    surroundingChannels.Add(NetworkHelper.ConvertFrequencyToChannel(surroundingNetwork.Frequency));
                    surroundingWlans.Add(new WifiNetwork()
                    {
                        BSSID = surroundingNetwork.Bssid.GetValue(),
                        SSID = surroundingNetwork.Ssid.GetValue(),
                        RSSI = surroundingNetwork.Level,
                        Frequency = surroundingNetwork.Frequency,
                        FrequencyClass = NetworkHelper.ExtractFrequencyClass(surroundingNetwork.Frequency),
                        Channel = NetworkHelper.ConvertFrequencyToChannel(surroundingNetwork.Frequency)
                    });
                }
            }

            // This counts scan results, not distinct names: two access points broadcasting the
            // same SSID add two.
            wifiInfo.TotalSurroundingSSID = surroundingChannels.Count;
            wifiInfo.SurroundingWifiNetworks = surroundingWlans;

            // Check currently connected network
            if (currentNetwork != null && currentNetwork.SupplicantState != global::Android.Net.Wifi.SupplicantState.Disconnected)
            {
                // Reached only when connection info exists and the supplicant is not Disconnected;
                // otherwise CurrentWifiNetwork, HiddenSSID, LinkSpeed and ConcurrentChannels keep
                // their defaults.
                wifiInfo.CurrentWifiNetwork = new WifiNetwork();
                wifiInfo.CurrentWifiNetwork.SSID = currentNetwork.SSID.GetValue();
                wifiInfo.CurrentWifiNetwork.RSSI = currentNetwork.Rssi;
                wifiInfo.CurrentWifiNetwork.BSSID = currentNetwork.BSSID.GetValue();
                wifiInfo.CurrentWifiNetwork.Frequency = currentNetwork.Frequency;
                wifiInfo.CurrentWifiNetwork.Channel = NetworkHelper.ConvertFrequencyToChannel(currentNetwork.Frequency);
                wifiInfo.CurrentWifiNetwork.FrequencyClass = NetworkHelper.ExtractFrequencyClass(currentNetwork.Frequency);
                
                wifiInfo.HiddenSSID = currentNetwork.HiddenSSID;
                wifiInfo.LinkSpeed = currentNetwork.LinkSpeed;
                // Uses the Channel assigned above, so this line must stay after that assignment.
                wifiInfo.ConcurrentChannels = NetworkHelper.CountConcurrentChannels(wifiInfo.CurrentWifiNetwork.Channel, surroundingChannels);
            }

            return wifiInfo;
        }
    }
}
