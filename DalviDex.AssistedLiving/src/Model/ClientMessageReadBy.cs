using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * ClientMessageReadBy storage model object
     * Marks a client message as read by a resource.
     */
    public class ClientMessageReadBy : MappingObject
    {
        public String ClientMessageId { get; set; } = string.Empty;

        public String ResourceId { get; set; } = string.Empty;
    }

    /**
     * ClientMessageReadBy storage model object collection
     */
    public class ClientMessageReadByCollection : MappingObjectCollection<ClientMessageReadBy>
    {
    }
}
