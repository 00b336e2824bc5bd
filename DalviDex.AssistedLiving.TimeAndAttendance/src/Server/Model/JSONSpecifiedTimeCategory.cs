using Newtonsoft.Json;
using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="SpecifiedTimeCategory"/>.
    /// </summary>
    class JSONSpecifiedTimeCategory : JsonIdentifiableObject
    {
        /// <summary>
        /// These key strings are the server contract; the enum fields below travel as integers.
        /// </summary>
        [JsonProperty("Name")]
        internal string Name { get; set; } = string.Empty;
        [JsonProperty("SortOrder")]
        internal int SortOrder { get; set; }
        /// <summary>
        /// Sent as the numeric enum value, so the SpecifiedTimeType numbering must match the
        /// server's.
        /// </summary>
        [JsonProperty("SpecifiedTimeType")]
        internal int SpecifiedTimeType { get; set; }
        /// <summary>
        /// DurationPrecision is likewise a raw integer on the wire.
        /// </summary>
        [JsonProperty("DurationPrecision")]
        internal int DurationPrecision { get; set; }

        /// <summary>
        /// Mappes the given object in to this objects properties.
        /// </summary>
        /// <param name="modelObject">The object to map from.</param>
        /// <returns></returns>
        public override bool MapFromModel(object modelObject)
        {
            // Map the inherited properties.
            if (!base.MapFromModel(modelObject))
            {
                // Returning false here leaves all category fields at their defaults.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is SpecifiedTimeCategory specifiedTimeCategory)
            {
                // Map the own properties.
                this.Name = specifiedTimeCategory.Name;
                this.SortOrder = specifiedTimeCategory.SortOrder;
                // Both enums are cast to int, so only their numeric values reach the server.
                this.SpecifiedTimeType = (int)specifiedTimeCategory.SpecifiedTimeType;
                this.DurationPrecision = (int)specifiedTimeCategory.DurationPrecision;

                //Map was done return true.
                return true;
            }

            // The object was not of the correct type to map from.
            return false;
        }

        /// <summary>
        /// Mappes the given object in to this objects properties.
        /// </summary>
        /// <param name="modelObject">The object to map from.</param>
        /// <returns></returns>
        public override bool MapToModel(object modelObject)
        {
            // Map the inherited properties.
            if (!base.MapToModel(modelObject))
            {
                // The model is left unchanged when the base mapping fails.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is SpecifiedTimeCategory specifiedTimeCategory)
            {
                // Map the own properties.
                specifiedTimeCategory.Name = this.Name;
                specifiedTimeCategory.SortOrder = this.SortOrder;
                // The int-to-enum casts are unchecked, so an unknown server value produces an
                // undefined enum member instead of an exception.
                specifiedTimeCategory.SpecifiedTimeType = (SpecifiedTimeType)this.SpecifiedTimeType;
                specifiedTimeCategory.DurationPrecision = (DurationPrecision)this.DurationPrecision;

                //Map was done return true.
                return true;
            }

            // The object was not of the correct type to map from.
            return false;
        }
    }
}
