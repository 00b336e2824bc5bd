using SharedCore.Response;

namespace TellaRen.Response
{
    /// <summary>
    /// Outcome of a login, including whether it was done online and whether the user is a
    /// locksmith.
    /// </summary>
    public class LoginResponse : AbstractResponse
    {
        public bool IsLoggedInOnline { get; set; }

        public bool IsLockSmith { get; set; }

        //This is not used anymore, but needed to transfer value via bluetooth to correct version
        public bool NewAppVersionAvailable { get; internal set; }

        public LoginResponse() : base() { }
    }
}
