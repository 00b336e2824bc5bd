/*
 * Mapping record linking a group id to a key safe id.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupKeySafeMapping : MappingObject
    {
        internal string GroupId { get; set; } = string.Empty;

        internal string KeySafeId { get; set; } = string.Empty;
    }
}
