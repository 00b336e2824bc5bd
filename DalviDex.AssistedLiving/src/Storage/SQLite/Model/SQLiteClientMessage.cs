/*
 * Stores one message about a client as a SQLite row. ClientId and ClientMessageThreadId are
 * indexed, so lookups by client or by thread use an index. The row derives from
 * SQLiteIdentifiableObject rather than the mapping base used by the other rows in this folder. Its
 * map methods copy the five columns after the base mapping succeeds.
 */
using System;
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type for a client message. ReadBy is kept in SQLiteClientMessageReadBy and is not mapped here.
    /// </summary>
    internal class SQLiteClientMessage : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        [Column("ClientMessageThreadId")]
        [Indexed]
        public string ClientMessageThreadId { get; set; } = string.Empty;

        /// <summary>
        /// Has no index, so finding messages by author means scanning the table.
        /// </summary>
        [Column("WrittenByResourceId")]
        public string WrittenByResourceId { get; set; } = string.Empty;

        [Column("Message")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Copied unchanged in both directions; this class does no time zone conversion.
        /// </summary>
        [Column("WrittenAt")]
        public DateTime WrittenAt { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // A failed base mapping returns false before any message column is set.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.ClientMessage o)
            {
                ClientId = o.ClientId;
                ClientMessageThreadId = o.ClientMessageThreadId;
                WrittenByResourceId = o.WrittenByResourceId;
                Message = o.Message;
                WrittenAt = o.WrittenAt;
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

            // Only a ClientMessage model is filled; any other type returns false.
            if (modelObject is DalviDex.AssistedLiving.Model.ClientMessage o)
            {
                o.ClientId = ClientId;
                o.ClientMessageThreadId = ClientMessageThreadId;
                o.WrittenByResourceId = WrittenByResourceId;
                o.Message = Message;
                o.WrittenAt = WrittenAt;
                return true;
            }

            return false;
        }
    }
}
