/*
 * Carries lock parameter data as one JSON string, copied to and from
 * UploadParametersLockReport.ParameterData with no base mapping step.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONUploadParametersRequest : IMappedModelObject
    {
        [JsonProperty("Parameters")]
        internal string Parameters { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is UploadParametersLockReport report)
            {
                Parameters = report.ParameterData;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The JSON name Parameters maps to ParameterData. The value is copied unchanged, and an
        /// object of another type yields false.
        /// </summary>
        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is UploadParametersLockReport report)
            {
                report.ParameterData = Parameters;
                return true;
            }

            return false;
        }
    }
}
