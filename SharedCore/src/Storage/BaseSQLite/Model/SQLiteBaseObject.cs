/*
 * Base row types for SQLite tables that map to and from model objects. SQLiteBaseObject holds the
 * auto-increment primary key DatabaseId and writes it onto BaseObject models.
 * SQLiteIdentifiableObject adds an indexed ObjectId string that is copied in both directions. Each
 * mapping method returns false when the model is not of the expected type, and the overrides call
 * the base method first, so mapping stops at the first mismatch.
 */
using SharedCore.Model;
using SharedCore.Model.Mapper;
using SQLite;

#pragma warning disable IDE1006 // Naming Styles
namespace SharedCore.Storage.BaseSQLite.Model
{
    public class SQLiteBaseObject : IMappedModelObject
    {
        internal static readonly string COLUMN_DATABASE_ID = "DatabaseId";
        [Column("DatabaseId")]
        [PrimaryKey, AutoIncrement, Indexed]
        public int DatabaseId { get; set; }

        public SQLiteBaseObject()
        {

        }

        /// <summary>
        /// Copies nothing, because DatabaseId is assigned by SQLite on insert; it only validates
        /// the model type.
        /// </summary>
        public virtual bool MapFromModel(object modelObject)
        {
            return modelObject is BaseObject;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is BaseObject baseModelObject)
            {
                // Pushes the row key back onto the model, which the memory cache later uses as its
                // key.
                baseModelObject.SetDatabaseId(DatabaseId);
                return true;
            }
            return false;
        }
    }

    public abstract class SQLiteIdentifiableObject : SQLiteBaseObject
    {
        internal static readonly string COLUMN_OBJECT_ID = "ObjectId";
        [Column("ObjectId")]
        [Indexed]
        public string ObjectId { get; set; } = string.Empty;

        protected SQLiteIdentifiableObject()
        {

        }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            // A BaseObject that is not an IdentifiableObject passes the base check but still
            // returns false here.
            if (modelObject is IdentifiableObject identifiableModelObject)
            {
                ObjectId = identifiableModelObject.ObjectId;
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
            if (modelObject is IdentifiableObject identifiableModelObject)
            {
                identifiableModelObject.ObjectId = ObjectId;
                return true;
            }
            return false;
        }
    }

    public abstract class SQLiteMappingObject : SQLiteBaseObject
    {
        protected SQLiteMappingObject()
        {

        }
    }
}

namespace SharedCore.Storage.BaseSQLite.Model.Mapper
{
    public class DefaultSQLiteObjectMapper : ObjectMapper
    {
        public DefaultSQLiteObjectMapper()
        {

        }
    }
}
