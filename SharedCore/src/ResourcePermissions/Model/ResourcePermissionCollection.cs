/*
 * Typed collection of ResourcePermission objects, with no members of its own.
 */
using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    public class ResourcePermissionCollection : IdentifiableObjectCollection<ResourcePermission>
    {
    }
}
