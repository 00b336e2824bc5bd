/*
 * Copies the resistor flag of a BatteryResistorSupportedLockReport to and from a JSON request
 * body, but only after the base mapping succeeds. SubmitLockReport maps it, sets ClientIds and
 * serializes it.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Whether a lock can measure its battery resistance.
    /// </summary>
    internal class JsonBatteryResistorSupportedLockReportRequest : JSONLockReportRequest
    {
        /// <summary>
        /// Serialized under the key Supported, which is the same key the B3Fota supported request
        /// uses.
        /// </summary>
        [JsonProperty("Supported")]
        internal bool IsResistorSupported { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is BatteryResistorSupportedLockReport report)
            {
                IsResistorSupported = report.IsResistorSupported;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            // A model that is not a BatteryResistorSupportedLockReport returns false, even though
            // the base mapping has already run on it.
            if (modelObject is BatteryResistorSupportedLockReport report)
            {
                report.IsResistorSupported = IsResistorSupported;
                return true;
            }
            return false;
        }
    }
}
