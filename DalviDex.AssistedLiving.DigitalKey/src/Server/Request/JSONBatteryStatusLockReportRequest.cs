/*
 * Maps a BatteryStatusLockReport to and from JSON. After the base mapper handles the shared lock
 * fields, the battery readings are copied one by one and the report's Created time becomes
 * CheckedAt. Both directions copy the same seven values, so a new reading needs a property here
 * and a line in both methods to survive a round trip.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Battery values read from a lock; the optional values are null when the lock does not measure
    /// them.
    /// </summary>
    internal class JSONBatteryStatusLockReportRequest : JSONLockReportRequest
    {
        /// <summary>
        /// ValueBefore, ValueAfter and BatteryDepassivationAttempts are plain ints, so when
        /// deserializing a body that lacks one of these keys, that value stays at 0.
        /// </summary>
        [JsonProperty("ValueBefore")]
        internal int ValueBefore { get; set; }
        [JsonProperty("ValueAfter")]
        internal int ValueAfter { get; set; }
        /// <summary>
        /// The three nullable values keep null through both mappings, so an unmeasured value stays
        /// distinct from a measured 0.
        /// </summary>
        [JsonProperty("TemperatureCelsius")]
        internal int? TemperatureCelsius { get; set; }
        [JsonProperty("ResistorValueAfter")]
        internal int? ResistorValueAfter { get; set; }
        [JsonProperty("EnergyCost")]
        internal int? EnergyCost { get; set; }
        [JsonProperty("BatteryDepassivationAttempts")]
        internal int BatteryDepassivationAttempts { get; set; }
        [JsonProperty("CheckedAt")]
        internal string CheckedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // If the base check fails, nothing below runs. If it passes but the subtype check
            // fails, the shared fields are already set on this object.
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is BatteryStatusLockReport report)
            {
                ValueBefore = report.ValueBefore;
                ValueAfter = report.ValueAfter;
                TemperatureCelsius = report.TemperatureCelsius;
                ResistorValueAfter = report.ResistorValueAfter;
                EnergyCost = report.EnergyCost;
                BatteryDepassivationAttempts = report.BatteryDepassivationAttempts;
                CheckedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is BatteryStatusLockReport report)
            {
                report.ValueBefore = ValueBefore;
                report.ValueAfter = ValueAfter;
                report.TemperatureCelsius = TemperatureCelsius;
                report.ResistorValueAfter = ResistorValueAfter;
                report.EnergyCost = EnergyCost;
                report.BatteryDepassivationAttempts = BatteryDepassivationAttempts;
                report.Created = CheckedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
