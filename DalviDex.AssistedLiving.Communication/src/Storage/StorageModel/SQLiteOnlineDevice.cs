/*
 * Maps an OnlineDevice to and from its SQLite row, copying only its name and phone number beyond
 * the identifiable base fields. The base mapping runs first in each direction, and the call
 * returns false when that fails or when the model is not an OnlineDevice.
 */
using DalviDex.AssistedLiving.Communication.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace DalviDex.AssistedLiving.Communication.Storage.StorageModel
{
    /// <summary>
    /// SQLite row for one online device. The apps in use are not stored here; they come from the
    /// online-status mappings.
    /// </summary>
    class SQLiteOnlineDevice : SQLiteIdentifiableObject
    {
        /// <summary>
        /// Fields of the OnlineDevice other than Name and Phonenumber are not written by this
        /// override, so they must come from elsewhere when the device is loaded.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is OnlineDevice onlineDevice)
            {
                Name = onlineDevice.Name;
                Phonenumber = onlineDevice.Phonenumber;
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
            if (modelObject is OnlineDevice onlineDevice)
            {
                onlineDevice.Name = Name;
                onlineDevice.Phonenumber = Phonenumber;
                return true;
            }
            return false;
        }

        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("Phonenumber")]
        public string Phonenumber { get; set; } = string.Empty;
    }
}
