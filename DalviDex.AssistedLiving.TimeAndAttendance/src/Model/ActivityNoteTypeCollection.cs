using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Types of activity notes.
    /// </summary>
    public class ActivityNoteTypeCollection : IdentifiableObjectCollection<ActivityNoteType>
    {
    }
}
