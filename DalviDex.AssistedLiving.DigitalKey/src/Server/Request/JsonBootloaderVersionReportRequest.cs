/*
 * Carries a lock's bootloader version as three numeric strings. It implements the mapping
 * interface directly instead of inheriting the report request base, so SubmitLockReport sends it
 * without ClientIds.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Bootloader version of a lock as three separate strings, like the software version report.
    /// </summary>
    internal class JsonBootloaderVersionReportRequest : IMappedModelObject
    {
        [JsonProperty("Major")]
        internal string Major { get; set; } = string.Empty;
        [JsonProperty("Minor")]
        internal string Minor { get; set; } = string.Empty;
        [JsonProperty("Revision")]
        internal string Revision { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is BootloaderVersionLockReport report)
            {
                // Interpolation turns each int into its decimal text, so Major 2, Minor 10 and
                // Revision 3 become "2", "10" and "3".
                Major = $"{report.Major}";
                Minor = $"{report.Minor}";
                Revision = $"{report.Revision}";
                return true;
            }
            return false;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is BootloaderVersionLockReport report)
            {
                // int.Parse throws FormatException on the empty default or on non-numeric text, so
                // every string must hold a number before this runs.
                report.Major = int.Parse(Major);
                report.Minor = int.Parse(Minor);
                report.Revision = int.Parse(Revision);
                return true;
            }
            return false;
        }
    }
}
