using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Notes written on an activity.
    /// </summary>
    public class ActivityNoteCollection : IdentifiableObjectCollection<ActivityNote>
    {
    }
}
