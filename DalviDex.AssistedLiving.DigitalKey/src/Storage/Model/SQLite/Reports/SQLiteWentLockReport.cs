/*
 * Gives went lock reports their own SQLite table name, adding no columns or mapping beyond
 * SQLiteLockReport.
 */
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// SQLite WentLockReport
    /// </summary>
    internal class SQLiteWentLockReport : SQLiteLockReport
    {
        internal static readonly string TABLE_NAME = "WentLockReports";
    }
}
