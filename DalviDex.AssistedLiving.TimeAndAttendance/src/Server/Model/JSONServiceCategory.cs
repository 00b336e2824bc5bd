using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="ServiceCategory"/>.
    /// </summary>
    class JSONServiceCategory : JsonIdentifiableObject
    {
        /// <summary>
        /// The JSON key must match the server's field name exactly for the binding to work.
        /// </summary>
        [JsonProperty("Name")]
        internal string Name { get; set; } = string.Empty;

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
                // Stops here when the base mapping fails, leaving Name at its default.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is ServiceCategory serviceCategory)
            {
                // Map the own properties.
                this.Name = serviceCategory.Name;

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
                // The model category stays unchanged if the base mapping fails.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is ServiceCategory serviceCategory)
            {
                // Map the own properties.
                serviceCategory.Name = this.Name;

                //Map was done return true.
                return true;
            }

            // The object was not of the correct type to map from.
            return false;
        }
    }
}
