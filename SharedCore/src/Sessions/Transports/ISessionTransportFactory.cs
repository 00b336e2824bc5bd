namespace SharedCore.Sessions.Transports
{
    public interface ISessionTransportFactory
    {

        /// <summary>
        /// returns a rfcomm connection of the given discovered BluetoothDevice device (must be paired)
        /// https://de.wikipedia.org/wiki/RFCOMM
        /// </summary>
        /// <param name="remoteMacAddress">mac address of the remote device</param>
        /// <returns>SessionTransport Stream for rfcomm</returns>
        AbstractSessionTransport GetRfcommClientTransport(string serviceUuid, string remoteMacAddress = null, bool autoFindServer = true, bool waitForDisconnect = true);
        /// <summary>
        /// Server side of an RFCOMM link, listening on the given service UUID.
        /// </summary>
        AbstractSessionTransport GetRfcommServerTransport(string serviceUuid, bool waitForDisconnect = true);

        /// <summary>
        /// Central role over BLE; it is the only factory method returning a transport that carries
        /// a discoverable identifier.
        /// </summary>
        AbstractSessionDiscoverableIdentifierTransport GetBleCentralTransport(string serviceUuid, string protocolCharateristicUuid, string serialNumber, string remoteMacAddress = null, string discoveredIdentifier = null);
        /// <summary>
        /// Peripheral role over BLE; manufacturer data and id are optional, with null and 0 as the
        /// defaults.
        /// </summary>
        AbstractSessionTransport GetBlePeripheralTransport(string serviceUuid, string protocolCharateristicUuid, byte[] manufacturerData = null, int manufacturerId = 0);
    }

    /// <summary>
    /// Unknown is 3, not 0, so a default value of 0 matches no transport type.
    /// </summary>
    public enum SessionTransportType : int
    {
        Rfcomm = 1,
        Ble = 2,
        Unknown = 3,

        // Other names the parts use: Bluetooth means Bluetooth LE, Any means none chosen yet.
        RFcomm = Rfcomm,
        Bluetooth = Ble,
        BluetoothLE = Ble,
        NativeBle = Ble,
        Any = Unknown
    }
}
