using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * ClientAddress storage model object
     * Contains all fields from ClientAddress storage model.
     */
    public class ClientAddress : MappingObject
    {
        /**
         * The client the address belongs to
         */
        public String ClientId { get; set; } = string.Empty;

        public String MainAddress { get; set; } = string.Empty;

        public String CareOf { get; set; } = string.Empty;

        public String ZipCode { get; set; } = string.Empty;

        public String City { get; set; } = string.Empty;

        public String DoorCode { get; set; } = string.Empty;

        public bool IsSecret { get; set; }

        public ClientAddressType AddressType { get; set; } = ClientAddressType.Unknown;
    }

    /**
     * ClientAddress storage model object collection for ClientAddress objects
     */
    public class ClientAddressCollection : MappingObjectCollection<ClientAddress>
    {
    }
}
