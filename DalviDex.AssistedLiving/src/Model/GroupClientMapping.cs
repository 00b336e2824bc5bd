using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * GroupClientMapping storage model object
     * Links a group to a client.
     */
    public class GroupClientMapping : MappingObject
    {
        public String GroupId { get; set; } = string.Empty;

        public String ClientId { get; set; } = string.Empty;
    }

    /**
     * GroupClientMapping storage model object collection
     */
    public class GroupClientMappingCollection : MappingObjectCollection<GroupClientMapping>
    {
    }
}
