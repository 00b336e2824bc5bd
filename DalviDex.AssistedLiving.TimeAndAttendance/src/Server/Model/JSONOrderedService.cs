using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A service ordered for a client; Id is the id of the service.
    /// </summary>
    public class JSONOrderedService : JsonIdentifiableObject
    {
    }
}
