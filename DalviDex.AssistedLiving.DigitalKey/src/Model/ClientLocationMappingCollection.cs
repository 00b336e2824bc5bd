/*
 * Collection type for ClientLocationMapping records with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class ClientLocationMappingCollection : MappingObjectCollection<ClientLocationMapping>
    {
    }
}
