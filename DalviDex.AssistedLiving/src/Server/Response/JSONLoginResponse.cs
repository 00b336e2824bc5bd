/*
 * Reply to Login and YubiKeyLogin: session token, must-change-password flag and data encryption
 * key, starting as empty text and false.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Server.Response
{
    public class JSONLoginResponse
    {
        [JsonProperty("Session-Token")]
        public string SessionToken { get; set; } = string.Empty;

        [JsonProperty("MustChangePassword")]
        public bool MustChangePassword { get; set; } = false;

        [JsonProperty("DataEncryptionKey")]
        public string DataEncryptionKey { get; set; } = string.Empty;
    }
}
