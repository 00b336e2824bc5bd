/*
 * Maps a lock's software version report to JSON, where major, minor and revision travel as
 * strings. They are turned back into integers on the way in. The class implements the mapping
 * interface directly, so there is no base mapping step.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONLockSoftWareReportRequest : IMappedModelObject
    {
        [JsonProperty("Major")]
        internal string Major { get; set; } = string.Empty;
        [JsonProperty("Minor")]
        internal string Minor { get; set; } = string.Empty;
        [JsonProperty("Revision")]
        internal string Revision { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is SoftwareVersionLockReport report)
            {
                Major = $"{report.SoftwareVersionMajor}";
                Minor = $"{report.SoftwareVersionMinor}";
                Revision = $"{report.SoftwareVersionRevision}";
                return true;
            }

            return false;
        }

        /// <summary>
        /// int.Parse throws on an empty or non-numeric string or on a value outside int range. A
        /// request with any of the three fields missing therefore ends in an exception rather than
        /// false. For example, Major "3" becomes 3.
        /// </summary>
        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is SoftwareVersionLockReport report)
            {
                report.SoftwareVersionMajor = int.Parse(Major);
                report.SoftwareVersionMinor = int.Parse(Minor);
                report.SoftwareVersionRevision = int.Parse(Revision);
                return true;
            }

            return false;
        }
    }
}
