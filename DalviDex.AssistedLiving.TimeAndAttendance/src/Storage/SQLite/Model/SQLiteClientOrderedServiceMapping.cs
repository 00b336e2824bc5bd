/*
 * Records which service was ordered for which client as a mapping row of two string ids. Both
 * mapping directions defer to the mapping-object base first, then copy ClientId and ServiceId only
 * for a ClientOrderedServiceMapping.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row linking a client to a service ordered for it.
    /// </summary>
    internal class SQLiteClientOrderedServiceMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Nothing in this class prevents the same client and service pair from being written
        /// twice.
        /// </summary>
        [Column("ClientId")]
        public string ClientId { get; set; } = string.Empty;

        [Column("ServiceId")]
        public string ServiceId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ClientOrderedServiceMapping o)
            {
                ClientId = o.ClientId;
                ServiceId = o.ServiceId;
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
            if (modelObject is ClientOrderedServiceMapping o)
            {
                o.ClientId = ClientId;
                o.ServiceId = ServiceId;
                return true;
            }
            return false;
        }
    }
}
