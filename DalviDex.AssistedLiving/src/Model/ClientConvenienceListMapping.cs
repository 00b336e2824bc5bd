using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * ClientConvenienceListMapping storage model object
     * Puts a client on one of a resource's convenience lists.
     */
    public class ClientConvenienceListMapping : MappingObject
    {
        public String ResourceId { get; set; } = string.Empty;

        public String ClientId { get; set; } = string.Empty;

        public ClientConvenienceListType Type { get; set; } = ClientConvenienceListType.Unknown;

        /**
         * Local time the client was put on the list
         */
        public DateTime Created { get; set; }
    }

    /**
     * ClientConvenienceListMapping storage model object collection
     */
    public class ClientConvenienceListMappingCollection : MappingObjectCollection<ClientConvenienceListMapping>
    {
    }
}
