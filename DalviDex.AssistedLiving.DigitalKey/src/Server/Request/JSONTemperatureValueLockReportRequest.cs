/*
 * Maps a lock temperature report to JSON. The reading goes as whole degrees Celsius, and the
 * report's Created time goes as a UTC ISO 8601 CheckedAt string. The lock report base is mapped
 * first, and failure there stops the method.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONTemperatureValueLockReportRequest : JSONLockReportRequest
    {
        /// <summary>
        /// An integer copied unchanged both ways, with no unit conversion or range check.
        /// </summary>
        [JsonProperty("ValueCelsius")]
        internal int ValueCelsius { get; set; }
        [JsonProperty("CheckedAt")]
        internal string CheckedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is TemperatureValueLockReport report)
            {
                ValueCelsius = report.ValueCelsius;
                CheckedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The check time comes back only from CheckedAt, parsed by the shared helper into Created.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is TemperatureValueLockReport report)
            {
                report.ValueCelsius = ValueCelsius;
                report.Created = CheckedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
