/*
 * Collection type for GroupKeySafeMapping records with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupKeySafeMappingCollection : MappingObjectCollection<GroupKeySafeMapping>
    {
    }
}
