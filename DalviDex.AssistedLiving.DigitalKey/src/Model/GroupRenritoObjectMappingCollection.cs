/*
 * Collection type for GroupRenritoObjectMapping records with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupRenritoObjectMappingCollection : MappingObjectCollection<GroupRenritoObjectMapping>
    {
    }
}
