/*
 * Collection type for GroupMedicineCabinetMapping records with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupMedicineCabinetMappingCollection : MappingObjectCollection<GroupMedicineCabinetMapping>
    {
    }
}
