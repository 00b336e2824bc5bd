namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Type of a service; the server sends it as its number.
    /// </summary>
    public enum ServiceType
    {
    }
}
