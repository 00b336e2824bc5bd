/*
 * Carries a validation failure message, serialized by Newtonsoft.Json under the "Message" key.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Server.Objects
{
    public class JSONValidationFailure
    {
        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; } = string.Empty;
    }
}
