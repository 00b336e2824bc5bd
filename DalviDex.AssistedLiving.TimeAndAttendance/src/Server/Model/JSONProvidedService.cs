/*
 * Maps a provided service between the ProvidedService model and JSON, copying ServiceId after the
 * base class has mapped its own fields. ClientActivityId is not carried, so the JSON form names
 * the service while the activity is given by the request it is sent in.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="ProvidedService"/>.
    /// </summary>
    internal class JSONProvidedService : JsonIdentifiableObject
    {
        [JsonProperty("ServiceId")]
        public string ServiceId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ProvidedService providedService)
            {
                this.ServiceId = providedService.ServiceId;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is ProvidedService providedService)
            {
                // A false from the base mapping returns before ServiceId is touched.
                providedService.ServiceId = this.ServiceId;
                return true;
            }
            return false;
        }
    }
}
