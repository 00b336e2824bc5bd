/*
 * Maps a note type between the ActivityNoteType model and JSON; after the base class maps its own
 * fields, only Name is copied, and the result is false when the base fails or the object is
 * another type.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing an <see cref="ActivityNoteType"/>.
    /// </summary>
    public class JSONNoteType : JsonIdentifiableObject
    {
        [JsonProperty("Name")]
        public string Name { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ActivityNoteType activityNoteType)
            {
                this.Name = activityNoteType.Name;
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
            if (modelObject is ActivityNoteType activityNoteType)
            {
                // Name is copied as it stands, so an empty Name from the server blanks the model's
                // name.
                activityNoteType.Name = this.Name;
                return true;
            }
            return false;
        }
    }
}
