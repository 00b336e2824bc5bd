/*
 * Maps a ResourcePermission to and from a single JSON string. Both methods return false and touch
 * nothing when the object is not a ResourcePermission.
 */
using System;
using Newtonsoft.Json;
using SharedCore.Model.Mapper;
using SharedCore.ResourcePermissions.Model;

namespace DalviDex.AssistedLiving.Server.Objects
{
    public class JSONPermission : IMappedModelObject
    {
        [JsonProperty("Value")]
        public string Value { get; set; } = String.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is ResourcePermission permission)
            {
                Value = permission.ObjectId;
                return true;
            }

            return false;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is ResourcePermission permission)
            {
                // Guid.Parse throws if Value is not GUID text, including the empty-string default;
                // ObjectId receives the same string, and Default is forced to false.
                permission.Id = Guid.Parse(Value);
                permission.ObjectId = Value;
                permission.Default = false;
                return true;
            }

            return false;
        }
    }
}
