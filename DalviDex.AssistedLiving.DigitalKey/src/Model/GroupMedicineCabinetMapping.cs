/*
 * Mapping record linking a group id to a medicine cabinet id.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupMedicineCabinetMapping : MappingObject
    {
        internal string GroupId { get; set; } = string.Empty;

        internal string MedicineCabinetId { get; set; } = string.Empty;
    }
}
