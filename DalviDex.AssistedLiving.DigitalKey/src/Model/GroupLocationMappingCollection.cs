/*
 * Collection type for GroupLocationMapping records with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupLocationMappingCollection : MappingObjectCollection<GroupLocationMapping>
    {
    }
}
