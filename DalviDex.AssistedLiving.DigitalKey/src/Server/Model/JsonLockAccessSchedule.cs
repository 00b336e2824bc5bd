/*
 * Maps a LockAccessSchedule to and from JSON, carrying the schedule type as an integer and the
 * organization id as a nullable integer. Both directions run the base identifiable mapping first.
 * Both return false if that fails or the object is not a schedule. Both replace the item list with
 * an empty one rather than copying schedule items, so items must be handled elsewhere.
 */
using System;
using System.Collections.Generic;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    public class JsonLockAccessSchedule : JsonIdentifiableObject
    {
        [JsonProperty("ScheduleType")]
        public int ScheduleType { get; set; }
        
        [JsonProperty("OrganizationId")]
        public int? OrganizationId { get; set; }
        
        [JsonProperty("Items")]
        public List<JsonLockAccessScheduleItem> Items { get; set; } = new List<JsonLockAccessScheduleItem>();

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
                return false;

            if (modelObject is LockAccessSchedule schedule)
            {
                // A non-empty id string is converted with Convert.ToInt32, which throws on
                // non-numeric or out-of-range text. Empty or null gives null, so "42" becomes 42
                // and "" becomes null.
                var organizationId = !string.IsNullOrEmpty(schedule.OrganizationId)
                    ? Convert.ToInt32(schedule.OrganizationId)
                    : (int?) null;
                ScheduleType = (int) schedule.ScheduleType;
                OrganizationId = organizationId;
                
                // Items are always sent as an empty list, whatever the model holds.
                Items = new List<JsonLockAccessScheduleItem>();
                return true;
            }

            return false;
        }
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
                return false;

            if (modelObject is LockAccessSchedule schedule)
            {
                // The stored integer is turned back into LockAccessScheduleType by
                // EnumUtils.ParseEnum, with Organization passed as the fallback value.
                schedule.ScheduleType = EnumUtils.ParseEnum(ScheduleType, LockAccessScheduleType.Organization);
                // Null becomes an empty string and 42 becomes "42", reversing the conversion in
                // MapFromModel.
                schedule.OrganizationId = OrganizationId.HasValue ? OrganizationId.ToString() : string.Empty;
                // Any items already on the model are replaced by a new empty collection.
                schedule.Items = new LockAccessScheduleItemCollection();
                return true;
            }
            return false;
        }
  }
}
