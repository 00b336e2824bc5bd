namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Usage of a service; the server sends it as its number.
    /// </summary>
    public enum ServiceUsage
    {
    }
}
