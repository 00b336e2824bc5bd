/*
 * Stores a BootloaderVersionLockReport as a queued SQLite row with the version split into three
 * int columns beside those of SQLiteLockReport. Each map method calls the base mapping first, then
 * copies Major, Minor and Revision only for this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued BootloaderVersionLockReport.
    /// </summary>
    internal class SQLiteBootloaderVersionLockReport : SQLiteLockReport
    {
        [Column("Major")]
        public int Major { get; set; }

        [Column("Minor")]
        public int Minor { get; set; }

        [Column("Revision")]
        public int Revision { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // The parts stay separate: version 1.2.3 is stored as Major 1, Minor 2 and Revision 3,
            // not as one string.
            if (modelObject is BootloaderVersionLockReport o)
            {
                Major = o.Major;
                Minor = o.Minor;
                Revision = o.Revision;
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

            if (modelObject is BootloaderVersionLockReport o)
            {
                o.Major = Major;
                o.Minor = Minor;
                o.Revision = Revision;
                return true;
            }

            return false;
        }
    }
}
