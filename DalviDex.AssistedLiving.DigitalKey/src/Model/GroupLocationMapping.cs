/*
 * Mapping record linking a group id to a location id.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupLocationMapping : MappingObject
    {
        internal string GroupId { get; set; } = string.Empty;

        internal string LocationId { get; set; } = string.Empty;
    }
}
