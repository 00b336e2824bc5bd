using DalviDex.AssistedLiving.Communication.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace DalviDex.AssistedLiving.Communication.Storage.StorageModel
{
    /// <summary>
    /// SQLite row for one online-status mapping; the model's OnlineDeviceId is stored in the
    /// DeviceId column, so the names differ between the model and the table.
    /// </summary>
    class SQLiteResourceOnlineStatusMappings : SQLiteMappingObject
    {
        /// <summary>
        /// The method is able to map the properties of the model object to the properties of the SQLite object
        /// </summary>
        /// <returns><c>true</c>, if the mapping was successfull, <c>false</c> otherwise.</returns>
        public override bool MapFromModel(object modelObject)
        {
            // The base mapping runs first; if it fails, no field of this class is copied.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ResourceOnlineStatusMappings resourceOnlineStatusMappings)
            {
                AppType = resourceOnlineStatusMappings.AppType;
                DeviceId = resourceOnlineStatusMappings.OnlineDeviceId;
                ResourceId = resourceOnlineStatusMappings.ResourceId;
                return true;
            }
            // A model of any other type is rejected and leaves this row unchanged.
            return false;
        }

        /// <summary>
        /// The method is able to map the properties of the SQLite object to the properties of the model object
        /// </summary>
        /// <returns><c>true</c>, if the mapping was successfull, <c>false</c> otherwise.</returns>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is ResourceOnlineStatusMappings resourceOnlineStatusMappings)
            {
                resourceOnlineStatusMappings.AppType = AppType;
                // DeviceId maps back to OnlineDeviceId, mirroring MapFromModel so a round trip
                // keeps all three values.
                resourceOnlineStatusMappings.OnlineDeviceId = DeviceId;
                resourceOnlineStatusMappings.ResourceId = ResourceId;
                return true;
            }
            return false;
        }

		[Column("AppType")]
		public AppType AppType { get; set; }

        /// <summary>
        /// Defaults to an empty string so an unmapped row never holds a null identifier.
        /// </summary>
        [Column("DeviceId")]
        public string DeviceId { get; set; } = string.Empty;


        [Column("ResourceId")]
		public string ResourceId { get; set; } = string.Empty;
	}
}
