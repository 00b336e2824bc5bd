namespace DalviDex.AssistedLiving.DigitalKey.Model.Views
{
    /// <summary>
    /// For one client, how many devices of each kind are linked to it.
    /// </summary>
    public class ClientsAmountOfDevicesView
    {
        public string ClientId { get; set; } = string.Empty;

        public string ClientExternalId { get; set; } = string.Empty;

        public int LockCount { get; set; }

        public int LocationCount { get; set; }

        public int KeysafeCount { get; set; }

        public int MedicCount { get; set; }

        public int BluetoothTagCount { get; set; }
    }
}
