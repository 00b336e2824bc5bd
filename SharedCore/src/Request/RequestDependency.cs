namespace SharedCore.Request
{
    public enum RequestDependency
    {
        /// <summary>
        /// Bluetooth is 0 and therefore the default value.
        /// </summary>
        Bluetooth,
        NFC,
        QR,
        ThirdPartyApp,
        UIThread,

        // Other names the parts use for needing Bluetooth (a lock is controlled over Bluetooth).
        BluetoothOn = Bluetooth,
        BluetoothHardware = Bluetooth,
        LockController = Bluetooth
    }
}
