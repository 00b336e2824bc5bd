using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * GroupResourceMapping storage model object
     * Links a group to a resource.
     */
    public class GroupResourceMapping : MappingObject
    {
        public String GroupId { get; set; } = string.Empty;

        public String ResourceId { get; set; } = string.Empty;
    }

    /**
     * GroupResourceMapping storage model object collection
     */
    public class GroupResourceMappingCollection : MappingObjectCollection<GroupResourceMapping>
    {
    }
}
