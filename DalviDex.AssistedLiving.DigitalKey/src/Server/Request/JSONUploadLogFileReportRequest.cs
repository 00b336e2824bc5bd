/*
 * Carries a lock log file as a single JSON string, copied to and from
 * UploadLogFileLockReport.LogFile with no base mapping.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONUploadLogFileReportRequest : IMappedModelObject
    {
        [JsonProperty("LogFile")]
        internal string LogFile { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is UploadLogFileLockReport report)
            {
                LogFile = report.LogFile;
                return true;
            }

            return false;
        }

        /// <summary>
        /// LogFile is passed to the report unchanged, including when empty. An object of another
        /// type gives false.
        /// </summary>
        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is UploadLogFileLockReport report)
            {
                report.LogFile = LogFile;
                return true;
            }

            return false;
        }
    }
}
