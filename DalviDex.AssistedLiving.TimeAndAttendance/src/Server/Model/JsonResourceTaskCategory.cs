using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="ResourceTaskCategory"/>.
    /// </summary>
    class JsonResourceTaskCategory : JsonIdentifiableObject
    {
        /// <summary>
        /// The JSON key must match the server's field name, because deserialization binds by this
        /// string and not by the property name.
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
                // A base mapping failure stops the mapping here, so the category name is never set
                // from a partial result.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is ResourceTaskCategory resourceTaskCategory)
            {
                // Map the own properties.
                this.Name = resourceTaskCategory.Name;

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
                // Returning false here leaves the model category unchanged when the base mapping
                // fails.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is ResourceTaskCategory resourceTaskCategory)
            {
                // Map the own properties.
                resourceTaskCategory.Name = this.Name;

                //Map was done return true.
                return true;
            }

            // The object was not of the correct type to map from.
            return false;
        }
    }
}
