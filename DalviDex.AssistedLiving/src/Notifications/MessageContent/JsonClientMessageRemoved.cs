using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Notifications.MessageContent
{
	/// <summary>
	/// Payload of the push notice sent when a client message was removed.
	/// </summary>
	class JsonClientMessageRemoved
	{
		[JsonProperty("ClientMessageId")]
		public string ClientMessageId { get; set; } = string.Empty;
	}
}
