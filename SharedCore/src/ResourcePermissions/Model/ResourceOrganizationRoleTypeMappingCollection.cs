/*
 * Typed collection of resource role type mappings, with no members of its own.
 */
using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    public class ResourceOrganizationRoleTypeMappingCollection : MappingObjectCollection<ResourceOrganizationRoleTypeMapping>
    {
    }
}
