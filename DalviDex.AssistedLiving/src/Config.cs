namespace DalviDex.AssistedLiving
{
    /// <summary>
    /// Log tag shared by the report handlers.
    /// </summary>
    internal static class Config
    {
        internal const string TAG = "ReportHandler";
    }
}
