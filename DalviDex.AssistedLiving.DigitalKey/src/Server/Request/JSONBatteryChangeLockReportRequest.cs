/*
 * Carries a BatteryChangeLockReport as a JSON body: the base mapper handles the shared lock
 * fields, and the report's Created time is sent and read back as ChangedAt.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Battery change of a lock; the time travels as an ISO 8601 UTC string.
    /// </summary>
    internal class JSONBatteryChangeLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("ChangedAt")]
        internal string ChangedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // The base mapping must succeed first. For a LockReport of another kind, the shared
            // fields are written before this method returns false.
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is BatteryChangeLockReport report)
            {
                ChangedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is BatteryChangeLockReport report)
            {
                // Created is the only report-specific value here, so a round trip through this
                // type keeps just the change time.
                report.Created = ChangedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
