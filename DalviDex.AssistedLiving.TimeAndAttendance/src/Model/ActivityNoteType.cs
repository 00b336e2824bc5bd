using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A type of activity note.
    /// </summary>
    public class ActivityNoteType : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;
    }
}
