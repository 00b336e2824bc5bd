/*
 * A collection type for RoleTypePermissionMapping rows; all of its behaviour comes from the
 * generic mapping base.
 */
using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    public class RoleTypePermissionMappingCollection : MappingObjectCollection<RoleTypePermissionMapping>
    {
    }
}
