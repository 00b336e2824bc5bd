namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Status of a performed client activity.
    /// </summary>
    public enum ActivityStatus
    {
        Normal
    }
}
