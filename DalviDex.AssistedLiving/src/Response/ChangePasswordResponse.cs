/*
 * Empty result type for a password change; only the inherited members apply.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Response
{
    public class ChangePasswordResponse : AbstractResponse
    {
    }
}
