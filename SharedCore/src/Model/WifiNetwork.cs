namespace SharedCore.Model
{
    /// <summary>
    /// One observed wifi network. Channel is nullable, so an unknown channel stays null rather than
    /// 0. SSID, BSSID and FrequencyClass default to empty strings.
    /// </summary>
    public class WifiNetwork
    {
        /// <summary>
        /// Gets the signal strenth of the wifi network.
        /// </summary>
        /// <value>The RSSI.</value>
        public int RSSI { get; set; }

        /// <summary>
        /// Gets the frequency used by the wifi network.
        /// </summary>
        /// <value>The frequency.</value>
        public int Frequency { get; set; }

        /// <summary>
        /// Gets the SSID of the wifi network.
        /// </summary>
        /// <value>The SSID.</value>
        public string SSID { get; set; } = string.Empty;

        /// <summary>
        /// Gets the BSSID of the wifi network.
        /// </summary>
        /// <value>The BSSID.</value>
        public string BSSID { get; set; } = string.Empty;

        /// <summary>
        /// Gets the channel of the wifi network.
        /// </summary>
        /// <value>The channel.</value>
        public int? Channel { get; set; }

        /// <summary>
        /// Frequency class.
        /// </summary>
        /// <value>The frequency class.</value>
        public string FrequencyClass { get; set; } = string.Empty;
    }
}
