using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Links a client to a service ordered for it.
    /// </summary>
    public class ClientOrderedServiceMapping : MappingObject
    {
        public string ClientId { get; set; } = string.Empty;
        public string ServiceId { get; set; } = string.Empty;
    }
}
