namespace DalviDex.AssistedLiving.TimeAndAttendance.Settings
{
    /// <summary>
    /// How services are displayed; the server settings send it as its number.
    /// </summary>
    public enum ServicesDisplayMode
    {
    }
}
