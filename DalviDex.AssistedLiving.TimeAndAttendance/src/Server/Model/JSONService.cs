using System;
using Newtonsoft.Json;
using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="Service"/>.
    /// </summary>
    class JSONService : JsonIdentifiableObject
    {
        /// <summary>
        /// These key strings define the server contract, and the ServiceCategoryId is sent as a
        /// string, not an integer.
        /// </summary>
        [JsonProperty("Name")]
        internal string Name { get; set; } = string.Empty;
        [JsonProperty("SortOrder")]
        internal int SortOrder { get; set; }
        /// <summary>
        /// The enum travels as its integer value, so the numeric values of the ServiceType members
        /// must stay stable on both sides.
        /// </summary>
        [JsonProperty("ServiceType")]
        internal int ServiceType { get; set; }
        [JsonProperty("ServiceCategoryId")]
        internal string ServiceCategoryId { get; set; } = string.Empty;
        [JsonProperty("Abbreviation")]
        internal string Abbreviation { get; set; } = string.Empty;
        /// <summary>
        /// Usage is also sent as a plain integer, so reordering or renumbering ServiceUsage changes
        /// what the server receives.
        /// </summary>
        [JsonProperty("Usage")]
        internal Int32 Usage { get; set; }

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
                // A base mapping failure means no service fields are written and false is
                // returned.
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is Service service)
            {
                // Map the own properties.
                this.Name = service.Name;
                this.SortOrder = service.SortOrder;
                // Casting to int keeps only the number; for example an enum member with value 2 is
                // sent as 2, with no name attached.
                this.ServiceType = (int)service.Type;
                this.ServiceCategoryId = service.ServiceCategoryId;
                this.Abbreviation = service.Abbreviation;
                this.Usage = (int)service.Usage;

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
                return false;
            }

            // Check if only the correct model object is used.
            if (modelObject is Service service)
            {
                // Map the own properties.
                service.Name = this.Name;
                service.SortOrder = this.SortOrder;
                // Casting back to the enum does not check the range, so an unknown number from the
                // server becomes an undefined enum value instead of an error.
                service.Type = (ServiceType)this.ServiceType;
                service.ServiceCategoryId = this.ServiceCategoryId;
                service.Abbreviation = this.Abbreviation;
                // The same unchecked cast applies to Usage, so a number the enum does not define
                // is still accepted.
                service.Usage = (ServiceUsage)this.Usage;

                //Map was done return true.
                return true;
            }

            // The object was not of the correct type to map from.
            return false;
        }
    }
}
