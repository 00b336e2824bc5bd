using System.Collections.Generic;

namespace SharedCore.Model
{
    /// <summary>
    /// A snapshot of wifi state. CurrentWifiNetwork has no default and stays null until set, while
    /// SurroundingWifiNetworks starts empty. TotalSurroundingSSID is set separately and is not
    /// derived from that list.
    /// </summary>
    public class WifiInformation
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="WifiInformation"/> is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Reported ip address
        /// </summary>
        public string IpAdress { get; set; } = string.Empty;

        /// <summary>
        /// The current wifi network
        /// </summary>
        public WifiNetwork CurrentWifiNetwork { get; set; }

        /// <summary>
        /// Link connection speed in Mbps
        /// </summary>
        public int LinkSpeed { get; set; }

        /// <summary>
        /// If current wifi network has not been broadcasted (security risk)
        /// </summary>
        public bool HiddenSSID { get; set; }

        /// <summary>
        /// List of surrounding wifi networks
        /// </summary>
        public List<WifiNetwork> SurroundingWifiNetworks { get; set; } = new List<WifiNetwork>();

        /// <summary>
        /// number of supported concurrent wifi channels
        /// </summary>
        public int ConcurrentChannels { get; set; }

        /// <summary>
        /// Total amount of network SSIDs
        /// </summary>
        public int TotalSurroundingSSID { get; set; }
    }
}
