/*
 * Maps an AdministrationMessage model to and from its SQLite row field by field, copying the
 * message text, its three timestamps and the resource, role type and organization names. In both
 * directions the base class maps its shared part first and the method gives up with false if that
 * fails, so the fields here are only touched after the base step succeeded.
 */
using System;
using DalviDex.AssistedLiving.Communication.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace DalviDex.AssistedLiving.Communication.Storage.StorageModel
{
    /// <summary>
    /// SQLite row for one administration message. Its receivers and readers are rows of their own,
    /// and the read flag is worked out per resource when the message is loaded.
    /// </summary>
    class SQLiteAdministrationMessage : SQLiteIdentifiableObject
    {
        /// <summary>
        /// Returns false without copying when the object is not an AdministrationMessage, and
        /// anything the base step already wrote is not undone here.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is AdministrationMessage administrationMessage)
            {
                Message = administrationMessage.Message;
                WrittenAt = administrationMessage.WrittenAt;
                ValidTo = administrationMessage.ValidTo;
                LastChangedAt = administrationMessage.LastChangedAt;
                ResourceName = administrationMessage.ResourceName;
                RoleTypeName = administrationMessage.RoleTypeName;
                OrganizationName = administrationMessage.OrganizationName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of MapFromModel: the model's properties are overwritten with this row's values
        /// under the same base-first and type rules.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is AdministrationMessage administrationMessage)
            {
                administrationMessage.Message = Message;
                administrationMessage.WrittenAt = WrittenAt;
                administrationMessage.ValidTo = ValidTo;
                administrationMessage.LastChangedAt = LastChangedAt;
                administrationMessage.ResourceName = ResourceName;
                administrationMessage.RoleTypeName = RoleTypeName;
                administrationMessage.OrganizationName = OrganizationName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Text columns start as empty strings rather than null, while the unset DateTime columns
        /// hold DateTime.MinValue until they are mapped.
        /// </summary>
        [Column("Message")]
        public string Message { get; set; } = string.Empty;

        [Column("WrittenAt")]
        public DateTime WrittenAt { get; set; }

        [Column("ValidTo")]
        public DateTime ValidTo { get; set; }

        [Column("LastChangedAt")]
        public DateTime LastChangedAt { get; set; }

        [Column("ResourceName")]
        public string ResourceName { get; set; } = string.Empty;

        [Column("RoleTypeName")]
        public string RoleTypeName { get; set; } = string.Empty;

        [Column("OrganizationName")]
        public string OrganizationName { get; set; } = string.Empty;
    }
}
