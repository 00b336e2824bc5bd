using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    /// <summary>
    /// A role a resource holds in an organisation; the role grants permissions.
    /// </summary>
    public class RoleType : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;
    }
}
