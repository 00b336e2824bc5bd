using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    /// <summary>
    /// The role type grants the permission.
    /// </summary>
    public class RoleTypePermissionMapping : MappingObject
    {
        public string RoleTypeId { get; set; } = string.Empty;

        public string PermissionId { get; set; } = string.Empty;
    }
}
