/*
 * Maps a Break model to and from a SQLite row, storing its start and end times in UTC along with
 * its workshift id. Each direction runs the base class mapping first. If that fails, or the object
 * is not a Break, it returns false and copies nothing.
 */
namespace DalviDex.AssistedLiving.PersonalAssistance.Storage.SQLite.Model
{
	using System;

	using global::SQLite;

	using SharedCore.Logging;
	using SharedCore.Storage.BaseSQLite.Model;

	using DalviDex.AssistedLiving.PersonalAssistance.Model;

	internal class SQLiteBreak : SQLiteIdentifiableObject
	{
		[Column("StartTime")]
		public DateTime StartTime { get; set; }

		[Column("EndTime")]
		public DateTime EndTime { get; set; }

		[Column("WorkshiftId")]
		public string WorkshiftId { get; set; } = string.Empty;

		public override bool MapFromModel(object modelObject)
		{
			if (!base.MapFromModel(modelObject))
			{
				return false;
			}

			if (modelObject is Break breakObject)
			{
				// ToUniversalTime converts a local or unspecified time to UTC; a value already of
				// Utc kind is kept unchanged.
				this.StartTime = breakObject.StartTime.ToUniversalTime();
				this.EndTime = breakObject.EndTime.ToUniversalTime();
				this.WorkshiftId = breakObject.WorkshiftId;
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

			if (modelObject is Break breakObject)
			{
				// SpecifyKind relabels the stored value as Utc without shifting it, matching the
				// conversion done in MapFromModel.
				breakObject.StartTime = DateTime.SpecifyKind(this.StartTime, DateTimeKind.Utc);
				breakObject.EndTime = DateTime.SpecifyKind(this.EndTime, DateTimeKind.Utc);
				breakObject.WorkshiftId = this.WorkshiftId;
				return true;
			}

			return false;
		}

		/// <summary>
		/// These names equal the property names, which match the Column attribute names above, so
		/// queries can refer to columns without literal strings.
		/// </summary>
		internal static readonly string COLUMN_START_TIME = nameof(StartTime);
		internal static readonly string COLUMN_END_TIME = nameof(EndTime);
		internal static readonly string COLUMN_WORKSHIFT_ID = nameof(WorkshiftId);
	}
}
