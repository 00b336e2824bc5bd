namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued LockedLockReport; the report adds no fields, so the table holds only the columns of
    /// SQLiteLockReport.
    /// </summary>
    internal class SQLiteLockedLockReport : SQLiteLockReport
    {
    }
}
