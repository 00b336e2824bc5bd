/*
 * Stores a BluetoothTag as a row that takes its identity from SQLiteIdentifiableObject. Serial
 * number, device address and client id are indexed lookup columns. MapFromModel and MapToModel
 * copy all five columns after the base mapping and return false for any other model type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Bluetooth tag of a client.
    /// </summary>
    internal class SQLiteBluetoothTag : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// Three of the columns are indexed. DiscoveredIdentifier and Transport are not, so a query
        /// that filters on either of them scans the table.
        /// </summary>
        [Column("SerialNumber")]
        [Indexed]
        public string SerialNumber { get; set; } = string.Empty;

        [Column("DeviceAddress")]
        [Indexed]
        public string DeviceAddress { get; set; } = string.Empty;

        [Column("DiscoveredIdentifier")]
        public string DiscoveredIdentifier { get; set; } = string.Empty;

        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        [Column("Transport")]
        public LockTransportType Transport { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is BluetoothTag o)
            {
                SerialNumber = o.SerialNumber;
                DeviceAddress = o.DeviceAddress;
                DiscoveredIdentifier = o.DiscoveredIdentifier;
                ClientId = o.ClientId;
                Transport = o.Transport;
                return true;
            }

            // Any other model type ends here with false, after the base has already written its
            // columns.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is BluetoothTag o)
            {
                o.SerialNumber = SerialNumber;
                o.DeviceAddress = DeviceAddress;
                o.DiscoveredIdentifier = DiscoveredIdentifier;
                o.ClientId = ClientId;
                o.Transport = Transport;
                return true;
            }

            return false;
        }
    }
}
