using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A category of services.
    /// </summary>
    public class ServiceCategory : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;
    }
}
