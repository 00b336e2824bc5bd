using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * ClientMessage storage model object
     * A message written about a client by a resource.
     */
    public class ClientMessage : IdentifiableObject
    {
        public String ClientId { get; set; } = string.Empty;

        public String ClientMessageThreadId { get; set; } = string.Empty;

        public String WrittenByResourceId { get; set; } = string.Empty;

        public String Message { get; set; } = string.Empty;

        public DateTime WrittenAt { get; set; }

        /**
         * The resources that have read the message; kept in its own table.
         */
        public ClientMessageReadByCollection ReadBy { get; set; } = new ClientMessageReadByCollection();
    }

    /**
     * ClientMessage storage model object collection for ClientMessage objects
     */
    public class ClientMessageCollection : IdentifiableObjectCollection<ClientMessage>
    {
    }
}
