using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Request
{
    /// <summary>
    /// Body of the basic signing and of the start of a Mobile BankID signing.
    /// </summary>
    internal class JSONTimesheetSignRequest
    {
        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; } = string.Empty;
    }
}
