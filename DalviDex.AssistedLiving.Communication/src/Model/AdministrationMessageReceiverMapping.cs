/*
 * Links a message to a resource that receives it, using string identifiers, and adds a named
 * collection type for these links.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Communication.Model
{
    public class AdministrationMessageReceiverMapping : MappingObject
    {
        public string MessageId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
    }

    public class AdministrationMessageReceiverMappingCollection : MappingObjectCollection<AdministrationMessageReceiverMapping>
    {
    }
}
