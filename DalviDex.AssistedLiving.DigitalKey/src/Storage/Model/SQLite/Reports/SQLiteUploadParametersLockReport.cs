using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// UploadParametersLockReport class
    /// </summary>
    internal class SQLiteUploadParametersLockReport : SQLiteLockReport
    {
        /// <summary>
        /// These constants have to stay in step with the Column attribute on ParameterData, because
        /// queries that use them rely on the same name.
        /// </summary>
        internal static readonly string TABLE_NAME = "UploadParametersLockReports";
        internal static readonly string COLUMN_PARAMETER_DATA = "ParameterData";

        /// <summary>
        /// Gets or sets the parameter data
        /// </summary>
        [Column("ParameterData")]
        public string ParameterData { get; set; } = string.Empty;

        /// <summary>
        /// Maps (from) this instance using the specified model object.
        /// </summary>
        /// <param name="modelObject">The model object.</param>
        /// <returns></returns>
        public override bool MapFromModel(object modelObject)
        {
            // The shared report fields are copied first; if the base mapping fails, ParameterData
            // is left unchanged.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // The pattern match limits this class to UploadParametersLockReport; other model types
            // return false.
            if (modelObject is UploadParametersLockReport report)
            {
                this.ParameterData = report.ParameterData;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps to the specified model object.
        /// </summary>
        /// <param name="modelObject">The model object.</param>
        /// <returns></returns>
        public override bool MapToModel(object modelObject)
        {
            // The base fields go into the model before the type is checked, so a false return does
            // not mean the model was left untouched.
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is UploadParametersLockReport report)
            {
                report.ParameterData = this.ParameterData;

                return true;
            }

            return false;
        }
    }
}
