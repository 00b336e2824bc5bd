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
        ThirdPartyApp
    }
}
