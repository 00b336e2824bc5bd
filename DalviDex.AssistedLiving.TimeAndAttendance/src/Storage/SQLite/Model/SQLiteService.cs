/*
 * Converts a service between its domain model and a SQLite row, copying name, sort order, type,
 * category link, abbreviation and usage in both directions. The fields are copied one for one with
 * no checks, after the base class has mapped its own fields.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a service.
    /// </summary>
    internal class SQLiteService : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("SortOrder")]
        public int SortOrder { get; set; }

        /// <summary>
        /// Type and Usage are enum columns. sqlite-net stores enums as integers by default, so
        /// changing the numeric values of ServiceType or ServiceUsage changes how existing rows
        /// read back.
        /// </summary>
        [Column("Type")]
        public ServiceType Type { get; set; }

        /// <summary>
        /// This is a string link, unlike the nullable int category link of resource tasks.
        /// </summary>
        [Column("ServiceCategoryId")]
        public string ServiceCategoryId { get; set; } = string.Empty;

        [Column("Abbreviation")]
        public string Abbreviation { get; set; } = string.Empty;

        [Column("Usage")]
        public ServiceUsage Usage { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is Service o)
            {
                Name = o.Name;
                SortOrder = o.SortOrder;
                Type = o.Type;
                ServiceCategoryId = o.ServiceCategoryId;
                Abbreviation = o.Abbreviation;
                Usage = o.Usage;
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
            if (modelObject is Service o)
            {
                o.Name = Name;
                o.SortOrder = SortOrder;
                o.Type = Type;
                o.ServiceCategoryId = ServiceCategoryId;
                o.Abbreviation = Abbreviation;
                o.Usage = Usage;
                return true;
            }
            return false;
        }
    }
}
