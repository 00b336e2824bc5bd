/*
 * Authentication result with two flags: whether the login was online, and IsLockSmith.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Response
{
    public class AuthenticateResponse : AbstractResponse
    {
        public bool IsLoggedInOnline { get; set; }

        public bool IsLockSmith { get; set; }
    }
}
