/*
 * Carries an ArrivedLockReport as a JSON body: the base mapper handles the shared lock fields, and
 * the report's Created time travels as ArrivedAt text in both directions.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Arrival registered at a lock; the time travels as an ISO 8601 UTC string.
    /// </summary>
    internal class JSONArrivedLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("ArrivedAt")]
        internal string ArrivedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // A model that is not a LockReport stops here. A LockReport of another kind gets its
            // shared fields copied before the false below.
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is ArrivedLockReport report)
            {
                ArrivedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is ArrivedLockReport report)
            {
                // ArrivedAt replaces report.Created completely, so the text is parsed even when it
                // is still empty.
                report.Created = ArrivedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
