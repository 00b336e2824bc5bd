/*
 * Model base whose equality and hash code depend only on ObjectId, so two instances, even of
 * different subclasses, are equal when their ids match. ObjectId starts as an empty string.
 */
using System;
using SharedCore.Logging;
using Newtonsoft.Json;

namespace SharedCore.Model
{
    public class IdentifiableObject : BaseObject
    {
        /// <summary>
        /// Object GUID
        /// </summary>
        /// <value>The object identifier.</value>
        [JsonProperty(PropertyName = "objectId")]
        public string ObjectId { get; set; } = string.Empty;

        public override int GetHashCode()
        {
            return ObjectId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            IdentifiableObject io = obj as IdentifiableObject;

            if (io == null)
                return false;

            return io.ObjectId == ObjectId;
        }
    }
}
