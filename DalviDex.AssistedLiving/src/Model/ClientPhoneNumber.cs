using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * ClientPhoneNumber storage model object
     * Contains all fields from ClientPhoneNumber storage model.
     */
    public class ClientPhoneNumber : MappingObject
    {
        /**
         * The client the phone number belongs to
         */
        public String ClientId { get; set; } = string.Empty;

        public String Number { get; set; } = string.Empty;

        public bool IsSecret { get; set; }

        public ClientPhoneNumberType PhoneNumberType { get; set; } = ClientPhoneNumberType.Unknown;
    }

    /**
     * ClientPhoneNumber storage model object collection for ClientPhoneNumber objects
     */
    public class ClientPhoneNumberCollection : MappingObjectCollection<ClientPhoneNumber>
    {
    }
}
