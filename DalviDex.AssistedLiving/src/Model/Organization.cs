using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * Organization storage model object
     * Contains all fields from Organization storage model.
     */
    public class Organization : IdentifiableObject
    {
        /**
         * Organization name
         */
        public String Name { get; set; } = string.Empty;
    }

    /**
     * Organization storage model object collection for Organization objects
     */
    public class OrganizationCollection : IdentifiableObjectCollection<Organization>
    {
    }
}
