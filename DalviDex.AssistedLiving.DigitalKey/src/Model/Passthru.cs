namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// A passthru code ready to be written to a lock, fetched online or taken from the stored
    /// offline codes.
    /// </summary>
    internal class Passthru
    {
        public byte[] PassthruCode { get; set; } = new byte[0];

        public bool IsOfflinePassthru { get; set; }
    }
}
