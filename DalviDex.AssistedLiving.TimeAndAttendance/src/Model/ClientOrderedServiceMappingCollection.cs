using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Links of a client to its ordered services.
    /// </summary>
    public class ClientOrderedServiceMappingCollection : MappingObjectCollection<ClientOrderedServiceMapping>
    {
    }
}
