/*
 * Links a message to a resource that has read it, using string identifiers, and adds a named
 * collection type for these links.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Communication.Model
{
    public class AdministrationMessageReadByMapping : MappingObject
    {
        public string MessageId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
    }

    public class AdministrationMessageReadByMappingCollection : MappingObjectCollection<AdministrationMessageReadByMapping>
    {
    }
}
