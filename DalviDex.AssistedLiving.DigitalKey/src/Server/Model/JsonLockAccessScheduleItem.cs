/*
 * Maps one LockAccessScheduleItem to and from JSON as a start and end TimeSpan. The copy happens
 * only after the JsonBaseObject base mapping succeeds and the object has the right type. Both
 * times are copied unchanged in each direction.
 */
using Newtonsoft.Json;
using SharedCore.Server.Json.Objects;
using DalviDex.AssistedLiving.DigitalKey.Model;
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    public class JsonLockAccessScheduleItem : JsonBaseObject
    {
        /// <summary>
        /// Newtonsoft writes TimeSpan values as strings such as "08:30:00" and reads them back the
        /// same way.
        /// </summary>
        [JsonProperty("StartTime")]
        public TimeSpan StartTime { get; set; }
        
        [JsonProperty("EndTime")]
        public TimeSpan EndTime { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
                return false;

            if (modelObject is LockAccessScheduleItem item)
            {
                StartTime = item.StartTime;
                EndTime = item.EndTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The times are copied as given; the code does not check that the end time is after the
        /// start time.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
                return false;

            if (modelObject is LockAccessScheduleItem item)
            {
                item.StartTime = StartTime;
                item.EndTime = EndTime;
                return true;
            }

            return false;
        }
    }
}
