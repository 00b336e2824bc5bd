namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Kind of a specified time category.
    /// </summary>
    public enum SpecifiedTimeType
    {
        Effort,
        Absence,
        Visit
    }
}
