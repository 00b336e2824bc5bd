using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * ClientComment storage model object
     * Contains all fields from ClientComment storage model.
     */
    public class ClientComment : MappingObject
    {
        /**
         * The client the comment belongs to
         */
        public String ClientId { get; set; } = string.Empty;

        public String Subject { get; set; } = string.Empty;

        public String Body { get; set; } = string.Empty;
    }

    /**
     * ClientComment storage model object collection for ClientComment objects
     */
    public class ClientCommentCollection : MappingObjectCollection<ClientComment>
    {
    }
}
