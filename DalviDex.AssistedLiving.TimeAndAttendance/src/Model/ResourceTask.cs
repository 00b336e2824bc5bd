using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A task a resource can perform outside client visits.
    /// </summary>
    public class ResourceTask : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;
        public int SortOrder { get; set; }
        public bool ResourceActivitySelectable { get; set; }
        public int? ResourceTaskCategoryId { get; set; }
    }
}
