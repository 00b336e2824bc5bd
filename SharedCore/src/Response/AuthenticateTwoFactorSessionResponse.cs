namespace SharedCore.Response
{
    /// <summary>
    /// The session a sign-in outside the app (a smart card app, an identity provider) opened on
    /// the server.
    /// </summary>
    public class AuthenticateTwoFactorSessionResponse : AbstractResponse
    {
        public AuthenticateTwoFactorSessionResponse() : base()
        {
        }

        public string DataEncryptionKey { get; set; } = string.Empty;

        public string SessionToken { get; set; } = string.Empty;

        public string ResourceId { get; set; } = string.Empty;

        public string SessionId { get; set; } = string.Empty;

        public bool MustChangePassword { get; set; }
    }
}
