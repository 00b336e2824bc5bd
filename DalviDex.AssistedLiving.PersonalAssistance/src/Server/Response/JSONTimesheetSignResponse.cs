using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Response
{
    /// <summary>
    /// The Mobile BankID signing session the server started.
    /// </summary>
    internal class JSONTimesheetSignResponse
    {
        [JsonProperty(PropertyName = "SessionId")]
        public string SessionId { get; set; } = string.Empty;
    }
}
