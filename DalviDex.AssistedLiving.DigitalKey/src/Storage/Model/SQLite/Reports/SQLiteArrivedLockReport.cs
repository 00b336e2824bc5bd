namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued ArrivedLockReport; the report adds no fields, so the table holds only the columns of
    /// SQLiteLockReport.
    /// </summary>
    internal class SQLiteArrivedLockReport : SQLiteLockReport
    {
    }
}
