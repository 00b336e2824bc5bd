/*
 * Maps the battery-powered flag of an IsBatteryPoweredLockReport to and from JSON. With no base
 * class, the body holds only this one value and no organization, location or phone fields.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Whether a lock runs on batteries; it does not extend the common lock report base.
    /// </summary>
    internal class JSONBatteryPoweredLockReportRequest : IMappedModelObject
    {
        /// <summary>
        /// Newtonsoft picks up this internal property because of the JsonProperty attribute. The
        /// JSON key BatteryPowered differs from the property name.
        /// </summary>
        [JsonProperty("BatteryPowered")]
        internal bool IsBatteryPowered { get; set; }

        public virtual bool MapFromModel(object modelObject)
        {
            // Any other model type leaves the flag unchanged, and the call returns false.
            if (modelObject is IsBatteryPoweredLockReport report)
            {
                IsBatteryPowered = report.IsBatteryPowered;
                return true;
            }
            return false;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is IsBatteryPoweredLockReport report)
            {
                report.IsBatteryPowered = IsBatteryPowered;
                return true;
            }
            return false;
        }
    }
}
