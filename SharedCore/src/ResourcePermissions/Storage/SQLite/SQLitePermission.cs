/*
 * Row type for one permission. It adds Name and Default to the base identifiable columns. In both
 * directions the base mapping runs first, and the call returns false if that fails or if the
 * object is not a ResourcePermission.
 */
using System;
using SharedCore.ResourcePermissions.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace SharedCore.ResourcePermissions.Storage.SQLite
{
    internal class SQLitePermission : SQLiteIdentifiableObject
    {
        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("Default")]
        public bool Default { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            // If the base mapping fails, Name and Default are left untouched.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is ResourcePermission permission)
            {
                Name = permission.Name;
                Default = permission.Default;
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

            if (modelObject is ResourcePermission permission)
            {
                // Id has no column of its own and is derived from ObjectId: a Guid string parses
                // back, and any other text gives Guid.Empty.
                permission.Id = Guid.TryParse(ObjectId, out var id) ? id : Guid.Empty;
                permission.Name = Name;
                permission.Default = Default;
                return true;
            }

            return false;
        }
    }
}
