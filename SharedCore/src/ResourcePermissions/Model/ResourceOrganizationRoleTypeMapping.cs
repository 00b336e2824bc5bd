using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    /// <summary>
    /// The resource holds the role type in the organisation.
    /// </summary>
    public class ResourceOrganizationRoleTypeMapping : MappingObject
    {
        public string ResourceId { get; set; } = string.Empty;

        public string OrganizationId { get; set; } = string.Empty;

        public string RoleTypeId { get; set; } = string.Empty;
    }
}
