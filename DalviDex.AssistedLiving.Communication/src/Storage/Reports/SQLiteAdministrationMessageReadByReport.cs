/*
 * Maps an administration message read-by report between its model form and a SQLite row with
 * MessageId and ResourceId columns. Both mapping methods first let the SQLiteReport base copy its
 * shared fields, and they return false if that step fails. They also return false for any object
 * that is not an AdministrationMessageReadByReport, so true means both columns were copied.
 */
using SQLite;
using DalviDex.AssistedLiving.Communication.Model.Reports;
using DalviDex.AssistedLiving.Storage.SQLite.Model.Reports;

namespace DalviDex.AssistedLiving.Communication.Storage.Reports
{
    class SQLiteAdministrationMessageReadByReport : SQLiteReport
    {
		public override bool MapFromModel(object modelObject)
		{
			if (!base.MapFromModel(modelObject))
			{
				return false;
			}

			if (modelObject is AdministrationMessageReadByReport administrationMessageReadByReport)
			{
				MessageId = administrationMessageReadByReport.MessageId;
				ResourceId = administrationMessageReadByReport.ResourceId;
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
			if (modelObject is AdministrationMessageReadByReport administrationMessageReadByReport)
		    {
				administrationMessageReadByReport.MessageId = MessageId;
				administrationMessageReadByReport.ResourceId = ResourceId;
				return true;
		    }
			return false;
		}

		/// <summary>
		/// A new instance starts with empty strings here, not null.
		/// </summary>
		[Column("MessageId")]
		public string MessageId { get; set; } = string.Empty;

		[Column("ResourceId")]
		public string ResourceId { get; set; } = string.Empty;
	}
}
