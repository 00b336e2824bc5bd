/*
 * Persists an NFC tag with the client it belongs to, its serial number and its device address, and
 * restores those three strings onto an NFCTag. The base identifiable-object mapping runs first in
 * each direction; a false result there, or an argument that is not an NFCTag, ends the call with
 * false.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of an NFC tag.
    /// </summary>
    internal class SQLiteNFCTag : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("ClientId")]
        public string ClientId { get; set; } = string.Empty;

        /// <summary>
        /// Serial number and device address are stored exactly as the model gives them, with no
        /// format or case normalisation, so lookups must match the stored form.
        /// </summary>
        [Column("SerialNumber")]
        public string SerialNumber { get; set; } = string.Empty;

        [Column("DeviceAddress")]
        public string DeviceAddress { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is NFCTag o)
            {
                ClientId = o.ClientId;
                SerialNumber = o.SerialNumber;
                DeviceAddress = o.DeviceAddress;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is NFCTag o)
            {
                o.ClientId = ClientId;
                o.SerialNumber = SerialNumber;
                o.DeviceAddress = DeviceAddress;
                return true;
            }
            return false;
        }
    }
}
