using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * ResourceOrganizationMapping storage model object
     * Contains all fields from ResourceOrganizationMapping storage model.
     */
    public class ResourceOrganizationMapping : MappingObject
    {
        /**
         * Organization mapped ResourceId
         */
        internal String ResourceId { get; set; } = string.Empty;

        /**
         * Organization mapped OrganizationId
         */
        internal String OrganizationId { get; set; } = string.Empty;
    }

    /**
     * Organization mapping storage model object collection for Organization objects
     */
    public class ResourceOrganizationMappingCollection : MappingObjectCollection<ResourceOrganizationMapping>
    {
    }
}
