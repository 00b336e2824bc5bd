namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A resource task planned in a planned workshift.
    /// </summary>
    public class PlannedResourceActivity : Activity
    {
    }
}
