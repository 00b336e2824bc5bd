/*
 * Maps a lock's energy-cost measuring support flag to JSON under the name "Supported", after the
 * lock report base fields.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JsonMeasuringEnergyCostSupportedLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("Supported")]
        internal bool IsMeasuringEnergyCostSupported { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is MeasuringEnergyCostSupportedLockReport report)
            {
                IsMeasuringEnergyCostSupported = report.IsMeasuringEnergyCostSupported;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The flag is copied unchanged. False is returned when the base mapping fails or the
        /// object is not a MeasuringEnergyCostSupportedLockReport, and the flag is then left as it
        /// was.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is MeasuringEnergyCostSupportedLockReport report)
            {
                report.IsMeasuringEnergyCostSupported = IsMeasuringEnergyCostSupported;
                return true;
            }
            return false;
        }
    }
}
