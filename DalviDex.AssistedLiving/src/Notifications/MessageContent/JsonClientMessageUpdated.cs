using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Notifications.MessageContent
{
	/// <summary>
	/// Payload of the push notice sent when a client message was created or changed.
	/// </summary>
	class JsonClientMessageUpdated
	{
		[JsonProperty("ClientMessageId")]
		public string ClientMessageId { get; set; } = string.Empty;

		[JsonProperty("ClientId")]
		public string ClientId { get; set; } = string.Empty;
	}
}
