using System;
using Newtonsoft.Json;
using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="PerformedSpecifiedTime"/> with all the needed collections
    /// and Id references replaced with the correct Json object.
    /// </summary>
    class JSONSpecifiedTime : IMappedModelObject
    {
        /// <summary>
        /// This class derives only from IMappedModelObject, not JsonIdentifiableObject, so no base
        /// mapping runs and no identifier is carried here.
        /// </summary>
        [JsonProperty("SpecifiedTimeCategoryId")]
        public string SpecifiedTimeCategoryId { get; set; } = string.Empty;

        /// <summary>
        /// Defines how long the activity took. (Only defined for activities with type <see cref="SpecifiedTimeType.Effort"/>, for <see cref="SpecifiedTimeType.Absence"/> and <see cref="SpecifiedTimeType.Visit"/> Duration = Endtime - Starttime)
        /// </summary>
        [JsonProperty("Duration")]
        public Int32 Duration { get; set; }

        /// <summary>
        /// Mappes the given object in to this objects properties.
        /// </summary>
        /// <param name="modelObject">The object to map from.</param>
        /// <returns></returns>
        public virtual bool MapFromModel(Object modelObject)
        {
            // Check if only the correct model object is used.
            if (modelObject is PerformedSpecifiedTime specifiedTime)
            {
                // Map the own properties.
                this.SpecifiedTimeCategoryId = specifiedTime.SpecifiedTimeCategoryId;
                // Duration is sent to the server from the model, and MapToModel copies it back.
                this.Duration = specifiedTime.Duration;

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
        public virtual bool MapToModel(Object modelObject)
        {
            // Check if only the correct model object is used.
            if (modelObject is PerformedSpecifiedTime specifiedTime)
            {
                // Map the own properties.
                specifiedTime.SpecifiedTimeCategoryId = this.SpecifiedTimeCategoryId;
                specifiedTime.Duration = this.Duration;

                //Map was done return true.
                return true;
            }

            // The object was not of the correct type to map from.
            return false;
        }
    }
}
