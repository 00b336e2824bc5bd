/*
 * Mirrors one message of the messages answer. Newtonsoft fills the properties by their JSON names.
 * MapToModel copies them into an AdministrationMessage, parsing the three time texts as ISO 8601
 * UTC. It turns the Receivers and ReadBy lists into mapping objects that carry this message's Id.
 * It returns false when the base mapping fails or the target is not an AdministrationMessage.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Server.Objects;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.Communication.Server.Objects
{
    /// <summary>
    /// A message of GET ResourceMessages. The times are ISO 8601 UTC texts; Receivers are the
    /// resources it is sent to, ReadBy those that have read it.
    /// </summary>
    internal class JsonAdministrationMessage : JsonIdentifiableObject
    {
        /// <summary>
        /// Each PropertyName must match the server's key exactly, or the property keeps its empty
        /// default.
        /// </summary>
        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "WrittenAt")]
        public string WrittenAt { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "ValidTo")]
        public string ValidTo { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "LastChangedAt")]
        public string LastChangedAt { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "ResourceName")]
        public string ResourceName { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "RoleTypeName")]
        public string RoleTypeName { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "OrganizationName")]
        public string OrganizationName { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "Receivers")]
        public List<JsonAdministrationMessageResource> Receivers { get; set; } = new List<JsonAdministrationMessageResource>();

        [JsonProperty(PropertyName = "ReadBy")]
        public List<JsonAdministrationMessageResource> ReadBy { get; set; } = new List<JsonAdministrationMessageResource>();

        /// <summary>
        /// The receiver and reader mappings are made here, each with the message's id.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            // The base mapping runs first, and the Id used for the mappings below belongs to that
            // base object.
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is AdministrationMessage administrationMessage)
            {
                // JSON nulls become empty strings, so the model's text fields are never null.
                administrationMessage.Message = Message ?? string.Empty;
                administrationMessage.WrittenAt = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(WrittenAt);
                administrationMessage.ValidTo = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(ValidTo);
                administrationMessage.LastChangedAt = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(LastChangedAt);
                administrationMessage.ResourceName = ResourceName ?? string.Empty;
                administrationMessage.RoleTypeName = RoleTypeName ?? string.Empty;
                administrationMessage.OrganizationName = OrganizationName ?? string.Empty;

                // Each list is cleared before it is filled, so mapping into an existing model
                // replaces its receivers instead of appending to them.
                administrationMessage.Receivers.Clear();
                // A Receivers value of null in the JSON counts as an empty list.
                foreach (var receiver in Receivers ?? new List<JsonAdministrationMessageResource>())
                {
                    // Each mapping carries the message Id because receivers are stored in their
                    // own table and are later found or removed by message id.
                    administrationMessage.Receivers.Add(new AdministrationMessageReceiverMapping { MessageId = Id, ResourceId = receiver.ResourceId });
                }

                administrationMessage.ReadBy.Clear();
                // Readers are handled the same way as receivers, in their own list.
                foreach (var reader in ReadBy ?? new List<JsonAdministrationMessageResource>())
                {
                    administrationMessage.ReadBy.Add(new AdministrationMessageReadByMapping { MessageId = Id, ResourceId = reader.ResourceId });
                }
                return true;
            }
            return false;
        }
    }
}
