using System;
using System.Text;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Helpers
{
    /// <summary>
    /// Reads the payload of the app token the care backend hands out at registration (a JWT:
    /// header.payload.signature, each part Base64url). The signature is the backend's to check.
    /// </summary>
    public class RenritoCareJwt
    {
        public RenritoCareJwtPayload Payload { get; }

        public RenritoCareJwt(string token)
        {
            string[] parts = (token ?? string.Empty).Split('.');
            if (parts.Length != 3)
            {
                throw new FormatException("The app token is not a JWT");
            }

            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');

            Payload = JsonConvert.DeserializeObject<RenritoCareJwtPayload>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }
    }

    public class RenritoCareJwtPayload
    {
        [JsonProperty("InstallationId")]
        public string InstallationId { get; set; } = string.Empty;
    }
}
