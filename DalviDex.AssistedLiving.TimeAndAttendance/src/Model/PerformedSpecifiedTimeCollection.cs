using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Specified times recorded for a client activity.
    /// </summary>
    public class PerformedSpecifiedTimeCollection : IdentifiableObjectCollection<PerformedSpecifiedTime>
    {
    }
}
