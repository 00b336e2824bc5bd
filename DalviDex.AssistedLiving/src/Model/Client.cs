using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * Client storage model object
     * Contains all fields from Client storage model.
     */
    public class Client : RenritoObjectHolder
    {
        public override RenritoObjectHolderType GetRenritoObjectHolderType()
        {
            return RenritoObjectHolderType.Client;
        }

        public String Firstname { get; set; } = string.Empty;

        public String Lastname { get; set; } = string.Empty;

        public String NationalIdNumber { get; set; } = string.Empty;

        public String ExternalId { get; set; } = string.Empty;

        public String QRCode { get; set; } = string.Empty;

        /**
         * Client number; the server sends it as a number, where 0 is stored as an empty string.
         */
        public String ClientNumber { get; set; } = string.Empty;

        public bool IsConfidentialityFlagged { get; set; }
    }

    /**
     * Client storage model object collection for Client objects
     */
    public class ClientCollection : RenritoObjectHolderCollection<Client>
    {
    }
}
