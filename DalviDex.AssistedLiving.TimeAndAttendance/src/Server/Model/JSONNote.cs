/*
 * Maps an activity note between the ActivityNote model and JSON in both directions: the base class
 * maps its own fields first, and only when that succeeds and the object is an ActivityNote are the
 * note type and text copied.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing an <see cref="ActivityNote"/>.
    /// </summary>
    internal class JSONNote : JsonIdentifiableObject
    {
        [JsonProperty("NoteTypeId")]
        public string NoteTypeId { get; set; } = string.Empty;
        [JsonProperty("Text")]
        public string Text { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ActivityNote activityNote)
            {
                // The wire name NoteTypeId differs from the model's ActivityNoteTypeId, so a
                // rename on either side has to be made in both methods.
                this.NoteTypeId = activityNote.ActivityNoteTypeId;
                this.Text = activityNote.Text;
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
            // A false from the base mapping or a non-ActivityNote object leaves these two fields
            // unset.
            if (modelObject is ActivityNote activityNote)
            {
                activityNote.ActivityNoteTypeId = this.NoteTypeId;
                activityNote.Text = this.Text;
                return true;
            }
            return false;
        }
    }
}
