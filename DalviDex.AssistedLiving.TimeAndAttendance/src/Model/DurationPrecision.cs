namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Precision of a specified time duration; the server sends it as its number.
    /// </summary>
    public enum DurationPrecision
    {
    }
}
