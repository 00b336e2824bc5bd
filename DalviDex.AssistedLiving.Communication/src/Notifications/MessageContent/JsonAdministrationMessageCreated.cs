/*
 * JSON shape in which ResourceMessageId binds to MessageId and ResourceId is read as an integer.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Communication.Notifications.MessageContent
{
	class JsonAdministrationMessageCreated
    {
		[JsonProperty("ResourceMessageId")]
		public string MessageId { get; set; } = string.Empty;

		[JsonProperty("ResourceId")]
		public int ResourceId { get; set; }
    }
}
