using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Services.
    /// </summary>
    public class ServiceCollection : IdentifiableObjectCollection<Service>
    {
    }
}
