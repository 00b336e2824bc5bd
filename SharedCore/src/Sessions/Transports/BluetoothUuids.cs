namespace SharedCore.Sessions.Transports
{
    /// <summary>
    /// Standard Bluetooth UUIDs (Bluetooth SIG assigned numbers on the base UUID).
    /// </summary>
    public static class BluetoothUuids
    {
        /// <summary>
        /// Serial Port Profile, the RFCOMM service of a classic Bluetooth serial link.
        /// </summary>
        public const string RFCOMM_SPP_SERVICE = "00001101-0000-1000-8000-00805F9B34FB";

        /// <summary>
        /// Client Characteristic Configuration descriptor (0x2902), written to switch
        /// notifications of a characteristic on.
        /// </summary>
        public const string BLE_CLIENT_CONFIG_CHARACTERISTIC = "00002902-0000-1000-8000-00805F9B34FB";

        /// <summary>
        /// Characteristic User Description descriptor (0x2901).
        /// </summary>
        public const string BLE_USER_DESCRIPTION_CHARACTERISTIC = "00002901-0000-1000-8000-00805F9B34FB";
    }
}
