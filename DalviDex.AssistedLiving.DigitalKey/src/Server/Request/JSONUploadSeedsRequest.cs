/*
 * Carries lock seeds as one JSON string, copied to and from UploadSeedsLockReport.Seeds with no
 * base mapping step.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONUploadSeedsRequest : IMappedModelObject
    {
        [JsonProperty("Seeds")]
        internal string Seeds { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is UploadSeedsLockReport report)
            {
                Seeds = report.Seeds;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Seeds is copied as is with no format check. For a report of any other type, the method
        /// returns false.
        /// </summary>
        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is UploadSeedsLockReport report)
            {
                report.Seeds = Seeds;
                return true;
            }

            return false;
        }
    }
}
