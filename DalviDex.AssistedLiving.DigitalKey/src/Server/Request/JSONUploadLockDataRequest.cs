/*
 * Carries raw lock data as a single JSON string, copied to and from
 * UploadLockDataLockReport.LockData without any base mapping.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONUploadLockDataRequest : IMappedModelObject
    {
        [JsonProperty("Data")]
        internal string Data { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is UploadLockDataLockReport report)
            {
                Data = report.LockData;
                return true;
            }

            return false;
        }

        /// <summary>
        /// No validation takes place: Data is copied as is, and any other object type yields false.
        /// </summary>
        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is UploadLockDataLockReport report)
            {
                report.LockData = Data;
                return true;
            }

            return false;
        }
    }
}
