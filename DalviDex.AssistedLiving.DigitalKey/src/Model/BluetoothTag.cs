/*
 * Bluetooth tag reporting the BluetoothTag object type, with a discovered identifier, a client id
 * and a transport.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class BluetoothTag : RenritoObject
    {
        public override RenritoObjectType GetRenritoObjectType() => RenritoObjectType.BluetoothTag;

        internal string DiscoveredIdentifier { get; set; } = string.Empty;

        public string ClientId { get; set; } = string.Empty;

        public LockTransportType Transport { get; set; }
    }
}
