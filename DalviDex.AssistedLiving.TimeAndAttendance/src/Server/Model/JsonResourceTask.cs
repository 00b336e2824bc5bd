using Newtonsoft.Json;
using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="ResourceTask"/> with all the needed collections
    /// and Id references replaced with the correct Json object.
    /// </summary>
    class JsonResourceTask : JsonIdentifiableObject
    {
        /// <summary>
        /// The JSON key names are the server's wire contract, so renaming a property is safe but
        /// changing a JsonProperty string breaks the exchange with the server.
        /// </summary>
        [JsonProperty("Name")]
        internal string Name { get; set; } = string.Empty;
        [JsonProperty("SortOrder")]
        internal int SortOrder { get; set; }
        [JsonProperty("ResourceActivitySelectable")]
        internal bool ResourceActivitySelectable { get; set; }
        /// <summary>
        /// Kept nullable so a task without a category round-trips as null instead of being turned
        /// into category zero; the JSON key is TaskCategoryId, not the property name.
        /// </summary>
        [JsonProperty("TaskCategoryId")]
        internal int? ResourceTaskCategoryId { get; set; } = null;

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
                // If the base mapping fails, none of the task fields are written, so the caller
                // sees false and an untouched object.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is ResourceTask resourceTask)
            {
                // Map the own properties.
                this.Name = resourceTask.Name;
                // Each field is copied as is, with no range or null check; a null Name from the
                // model replaces the empty-string default.
                this.SortOrder = resourceTask.SortOrder;
                this.ResourceActivitySelectable = resourceTask.ResourceActivitySelectable;
                this.ResourceTaskCategoryId = resourceTask.ResourceTaskCategoryId;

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
                // If the base mapping fails, the model keeps its previous values and the task
                // fields are not touched.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is ResourceTask resourceTask)
            {
                // Map the own properties.
                resourceTask.Name = this.Name;
                // This mirrors MapFromModel field for field, so a field added to one direction
                // must also be added to the other or it will be lost on a round trip.
                resourceTask.SortOrder = this.SortOrder;
                resourceTask.ResourceActivitySelectable = this.ResourceActivitySelectable;
                resourceTask.ResourceTaskCategoryId = this.ResourceTaskCategoryId;

                //Map was done return true.
                return true;
            }

            // The object was not of the correct type to map from.
            return false;
        }
    }
}
