/*
 * Maps a resource task between the ResourceTask model and JSON, adding Name to the fields the base
 * class maps; each direction returns false when the base mapping fails or the object is not a
 * ResourceTask.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// The <see cref="ResourceTask"/> a resource activity was performed as; Id is the task id.
    /// </summary>
    internal class JsonPerformedResourceTask : JsonIdentifiableObject
    {
        [JsonProperty("Name")]
        public string Name { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ResourceTask resourceTask)
            {
                // Name travels with the id, so the resource activity end and edit bodies carry the
                // task's name alongside it.
                this.Name = resourceTask.Name;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is ResourceTask resourceTask)
            {
                resourceTask.Name = this.Name;
                return true;
            }
            return false;
        }
    }
}
