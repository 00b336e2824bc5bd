using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * Group storage model object
     * Contains all fields from Group storage model.
     */
    public class Group : IdentifiableObject
    {
        public String Name { get; set; } = string.Empty;

        public String OrganizationId { get; set; } = string.Empty;
    }

    /**
     * Group storage model object collection for Group objects
     */
    public class GroupCollection : IdentifiableObjectCollection<Group>
    {
    }
}
