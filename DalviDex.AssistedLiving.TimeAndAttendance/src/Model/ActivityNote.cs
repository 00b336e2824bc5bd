using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A note written on an activity.
    /// </summary>
    public class ActivityNote : IdentifiableObject
    {
        public string ActivityId { get; set; } = string.Empty;
        public string ActivityNoteTypeId { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
    }
}
