/*
 * Maps a RoleType's name between the model and this JSON shape, after the base mapping succeeds.
 * Each method returns false if the base mapping fails or the object is not a RoleType.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SharedCore.ResourcePermissions.Model;

namespace DalviDex.AssistedLiving.Server.Objects
{
    public class JSONRoleType : JsonIdentifiableObject
    {
        /// <summary>
        /// Newtonsoft reads and writes this internal property only because it carries JsonProperty.
        /// </summary>
        [JsonProperty("Name")]
        internal string Name { get; set; } = String.Empty;

        [JsonProperty("Permissions")]
        public List<JSONPermission> Permissions { get; set; } = new List<JSONPermission>();

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is RoleType roleType)
            {
                Name = roleType.Name;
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

            if (modelObject is RoleType roleType)
            {
                roleType.Name = Name;
                return true;
            }

            return false;
        }
    }
}
