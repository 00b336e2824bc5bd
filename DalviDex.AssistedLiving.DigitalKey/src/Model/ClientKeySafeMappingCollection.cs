/*
 * Collection type for ClientKeySafeMapping records with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class ClientKeySafeMappingCollection : MappingObjectCollection<ClientKeySafeMapping>
    {
    }
}
