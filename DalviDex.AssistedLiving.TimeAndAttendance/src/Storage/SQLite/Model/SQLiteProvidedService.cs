/*
 * Converts a provided service between its domain model and a SQLite row, linking one ServiceId to
 * the ClientActivityId of the activity it was provided in. Both mapping methods run the base
 * mapping first and return false if it fails or the model is not a ProvidedService.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a service provided during a performed client activity.
    /// </summary>
    internal class SQLiteProvidedService : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// The attribute fixes the column name, so renaming the property does not change the stored
        /// column.
        /// </summary>
        [Column("ClientActivityId")]
        public string ClientActivityId { get; set; } = string.Empty;

        [Column("ServiceId")]
        public string ServiceId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ProvidedService o)
            {
                ClientActivityId = o.ClientActivityId;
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
            if (modelObject is ProvidedService o)
            {
                o.ClientActivityId = ClientActivityId;
                o.ServiceId = ServiceId;
                return true;
            }
            return false;
        }
    }
}
