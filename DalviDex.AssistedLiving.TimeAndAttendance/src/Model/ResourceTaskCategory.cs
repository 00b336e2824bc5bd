using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A category of resource tasks.
    /// </summary>
    public class ResourceTaskCategory : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;
    }
}
