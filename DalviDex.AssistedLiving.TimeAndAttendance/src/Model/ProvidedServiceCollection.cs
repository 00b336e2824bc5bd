using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Services provided during a client activity.
    /// </summary>
    public class ProvidedServiceCollection : IdentifiableObjectCollection<ProvidedService>
    {
    }
}
