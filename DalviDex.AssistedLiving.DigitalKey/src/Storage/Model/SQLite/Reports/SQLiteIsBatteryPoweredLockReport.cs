/*
 * Stores an IsBatteryPoweredLockReport as a queued SQLite row with one flag column added to those
 * of SQLiteLockReport. Each map method calls the base first, and copies the flag only when the
 * base succeeds and the object is this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued IsBatteryPoweredLockReport.
    /// </summary>
    internal class SQLiteIsBatteryPoweredLockReport : SQLiteLockReport
    {
        [Column("IsBatteryPowered")]
        public bool IsBatteryPowered { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is IsBatteryPoweredLockReport o)
            {
                IsBatteryPowered = o.IsBatteryPowered;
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

            // On false, the model's IsBatteryPowered keeps the value it had before the call.
            if (modelObject is IsBatteryPoweredLockReport o)
            {
                o.IsBatteryPowered = IsBatteryPowered;
                return true;
            }

            return false;
        }
    }
}
