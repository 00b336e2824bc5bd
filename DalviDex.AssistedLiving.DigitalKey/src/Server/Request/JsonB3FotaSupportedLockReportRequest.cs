/*
 * Copies the supported flag of a B3FotaSupportedLockReport to and from a JSON request body.
 * SubmitLockReport builds it through the mapper, sets ClientIds and serializes it for the B3Fota
 * supported endpoint.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Whether a lock supports bit by bit firmware transfer.
    /// </summary>
    internal class JsonB3FotaSupportedLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("Supported")]
        internal bool IsB3FotaSupported { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            // The base mapping runs first. When it or the type check fails, the method returns
            // false and the flag keeps its previous value.
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is B3FotaSupportedLockReport report)
            {
                IsB3FotaSupported = report.IsB3FotaSupported;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is B3FotaSupportedLockReport report)
            {
                report.IsB3FotaSupported = IsB3FotaSupported;
                return true;
            }
            return false;
        }
    }
}
