/*
 * A collection type for RoleType objects; all of its behaviour comes from the generic base.
 */
using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    public class RoleTypeCollection : IdentifiableObjectCollection<RoleType>
    {
    }
}
