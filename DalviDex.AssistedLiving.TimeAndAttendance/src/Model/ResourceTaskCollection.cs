using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Resource tasks.
    /// </summary>
    public class ResourceTaskCollection : IdentifiableObjectCollection<ResourceTask>
    {
    }
}
