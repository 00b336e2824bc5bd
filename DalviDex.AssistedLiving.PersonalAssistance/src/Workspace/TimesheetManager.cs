namespace DalviDex.AssistedLiving.PersonalAssistance.Workspace
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using SharedCore.Exceptions;
	using SharedCore.Logging;
	using SharedCore.ResourcePermissions;
	using SharedCore.ResourcePermissions.Model;
	using SharedCore.Server;
	using SharedResources.Resources;
	using DalviDex.AssistedLiving.Authorization;
	using DalviDex.AssistedLiving.DigitalKey.Model;
	using DalviDex.AssistedLiving.PersonalAssistance.Authorization;
	using DalviDex.AssistedLiving.PersonalAssistance.Model;
	using DalviDex.AssistedLiving.PersonalAssistance.Server;
	using DalviDex.AssistedLiving.TimeAndAttendance.Model;

	/// <summary>
	/// Class responsible for the Personal Assistance workspace operations.
	/// </summary>
	public class TimesheetManager
	{
		private readonly ServerConnection serverConnection;
		private readonly IConnectionStatusManager connectionStatusManager;
		private readonly IPermissionManager permissionManager;
		/// <summary>
		/// Tag used for every log entry from this class.
		/// </summary>
		private readonly string DEBUG_TAG = nameof(TimesheetManager);

		internal TimesheetManager(ServerConnection serverConnection, IConnectionStatusManager connectionStatusManager, IPermissionManager permissionManager)
		{
			this.permissionManager = permissionManager;
			this.serverConnection = serverConnection;
			this.connectionStatusManager = connectionStatusManager;
		}

		internal void ResetWorkspace()
		{
			// Clearing HasLoadedFromServer makes ResetTimesheet refuse to run until LoadTimesheets
			// runs again.
			this.HasLoadedFromServer = false;
			this.UnsignedTimesheets.Clear();
			this.RejectedTimesheets.Clear();
			this.PendingTimesheets.Clear();
			this.AwaitingTimesheets.Clear();
			this.SignedTimesheets.Clear();
			this.CosignedTimesheets.Clear();
		}

		public TimesheetCollection UnsignedTimesheets { get; internal set; } = new TimesheetCollection();

		public TimesheetCollection RejectedTimesheets { get; internal set; } = new TimesheetCollection();

		public TimesheetCollection PendingTimesheets { get; internal set; } = new TimesheetCollection();

		public TimesheetCollection AwaitingTimesheets { get; internal set; } = new TimesheetCollection();

		public TimesheetCollection SignedTimesheets { get; internal set; } = new TimesheetCollection();

		public TimesheetCollection CosignedTimesheets { get; internal set; } = new TimesheetCollection();

		/// <summary>
		/// The user would have to be logged in to the app to change this to true
		/// </summary>
		/// <value>Indicator for user already logged in.</value>
		public bool HasLoadedFromServer { get; private set; }

		/// <summary>
		/// Loads all the timesheets from the server and organizes in multiple collections
		/// </summary>
		/// <returns>
		/// The timesheets
		/// </returns>
		public async Task LoadTimesheets(IPersonalAssistanceAuthorization authorization)
		{
			Logger.Debug(DEBUG_TAG, string.Format("Loading Todo Timesheets from server"));

			// check if user is permitted to read from workspace
			if (authorization.Permissions.IsPersonalAssistanceTimesheetsEnabled == false)
			{
				// Thrown before any server call when the timesheets permission is disabled.
				throw new SharedCoreException(SharedCoreErrorCode.IsUnable_ERROR);
			}

			TimesheetCollection timesheets = new TimesheetCollection();
			TimesheetCollection dones = new TimesheetCollection();


			// doHeartbeat makes this query the connection again instead of relying on a cached
			// state.
			var connectionStatus = await this.connectionStatusManager.GetConnectionStatus<ServerConnection>(doHeartbeat: true);
			if (connectionStatus == SharedCore.Server.ServerConnectionState.ServerAndInternetOnline)
			{
				// query todo data and parse towards unsigned or rejected timesheets
				timesheets = await this.serverConnection.GetTimesheetsTodo(authorization.CurrentUserId);

				// query done data and parse towards signed or cosigned timesheets
				dones = await this.serverConnection.GetTimesheetsDone(authorization.CurrentUserId);

			}
			else
			{
				// Offline, the method throws before touching the collections, so data from the
				// last load is kept.
				throw new SharedCoreException(SharedCoreErrorCode.NOT_CONNECTED_TO_SERVER);
			}

			// We get the signed and cosigned from the done call
			this.SignedTimesheets = new TimesheetCollection(dones.FindAll(timesheet => timesheet.Status == TimesheetStatus.Signed));
			// Each collection is replaced with a new instance rather than cleared, so code holding
			// an old collection keeps the old contents.
			this.CosignedTimesheets = new TimesheetCollection(dones.FindAll(timesheet => timesheet.Status == TimesheetStatus.Cosigned));

			
			// We get the pending, rejected, unsigned and awaiting from the todo call
			this.UnsignedTimesheets = new TimesheetCollection(timesheets.FindAll(time => time.Status == TimesheetStatus.Unsigned));
			this.RejectedTimesheets = new TimesheetCollection(timesheets.FindAll(time => time.Status == TimesheetStatus.Rejected));
			this.PendingTimesheets = new TimesheetCollection(timesheets.FindAll(time => time.Status == TimesheetStatus.Pending));
			this.AwaitingTimesheets = new TimesheetCollection(timesheets.FindAll(time => time.Status == TimesheetStatus.Awaiting));

			Logger.Debug(DEBUG_TAG, string.Format("Loaded {0} Awaiting, {1} Pending, {2} Rejected, {3} Unsigned", this.AwaitingTimesheets.Count, this.PendingTimesheets.Count, this.RejectedTimesheets.Count, this.UnsignedTimesheets.Count));

			// Set only after every collection has been filled, so a failed load leaves the flag
			// unchanged.
			this.HasLoadedFromServer = true;
		}

		/// <summary>
		/// Collections are searched in the order unsigned, rejected, pending, awaiting, signed, cosigned; the
		/// first match wins. Returns null when nothing matches.
		/// </summary>
		public Timesheet? GetTimesheetById(string objectID)
		{
			if (string.IsNullOrWhiteSpace(objectID))
			{
				// An empty or whitespace id throws instead of returning null.
				throw new SharedCoreException(SharedCoreErrorCode.UNEXPECTED_ERROR);
			}

			if (this.UnsignedTimesheets.Exists(timesheet => timesheet.ObjectId == objectID))
			{
				return this.UnsignedTimesheets.Find(timesheet => timesheet.ObjectId == objectID);
			}

			if (this.RejectedTimesheets.Exists(timesheet => timesheet.ObjectId == objectID))
			{
				return this.RejectedTimesheets.Find(timesheet => timesheet.ObjectId == objectID);
			}

			if (this.PendingTimesheets.Exists(timesheet => timesheet.ObjectId == objectID))
			{
				return this.PendingTimesheets.Find(timesheet => timesheet.ObjectId == objectID);
			}

			if(this.AwaitingTimesheets.Exists(timesheet => timesheet.ObjectId == objectID))
			{
				return this.AwaitingTimesheets.Find(timesheet => timesheet.ObjectId == objectID);
			}

			if (this.SignedTimesheets.Exists(timesheet => timesheet.ObjectId == objectID))
			{
				return this.SignedTimesheets.Find(timesheet => timesheet.ObjectId == objectID);
			}

			if (this.CosignedTimesheets.Exists(timesheet => timesheet.ObjectId == objectID))
			{
				return this.CosignedTimesheets.Find(timesheet => timesheet.ObjectId == objectID);
			}

			return null;
		}

		/// <summary>
		/// Overwrtie timesheet with detailed timesheet allowing them to be transfered to production
		/// </summary>
		/// <param name="timesheetToSave">Detailed timesheet object that contains new values for existing timesheet from server</param>
		/// <returns> Task </returns>
		/// <remarks>
		/// This is for when a user edits or submits a timesheet OR
		///  when MO signs a users timesheet
		/// </remarks>
		public async Task Savetimesheet(Timesheet timesheetToSave, IAssistedLivingAuthorization authorization)
		{
			// The connection is checked before any server call or collection change, so no local
			// state changes while offline.
			Logger.Debug(DEBUG_TAG, string.Format("Attempting to Save Timesheet {0}", timesheetToSave.ObjectId));

			var connectionStatus = await this.connectionStatusManager.GetConnectionStatus<ServerConnection>(doHeartbeat: true);
			if (connectionStatus != SharedCore.Server.ServerConnectionState.ServerAndInternetOnline)
			{
				throw new SharedCoreException(SharedCoreErrorCode.NOT_CONNECTED_TO_SERVER, SharedResource.TextDeviceMissingConnectionToRenritoCare);
			}

			switch (timesheetToSave.Status)
			{
				case TimesheetStatus.Awaiting:
					// Awaiting and pending timesheets get a fresh 32-character hex id ("N" format,
					// no dashes) and are created on the server as new records.
					timesheetToSave.ObjectId = Guid.NewGuid().ToString("N");
					Logger.Debug(DEBUG_TAG, string.Format("Timesheet {0} Status is {1} Creating a new and setting status to Unsigned", timesheetToSave.ObjectId, timesheetToSave.Status));
					await this.serverConnection.CreateTimesheet(authorization.CurrentUserId, timesheetToSave);
					// Collections are changed only after the server call finishes; if it throws,
					// the timesheet stays in its old collection but keeps the new id.
					this.AwaitingTimesheets.Remove(timesheetToSave);
					// The status changes after Remove and before Add, so the object leaves the old
					// collection and joins Unsigned.
					timesheetToSave.Status = TimesheetStatus.Unsigned;
					this.UnsignedTimesheets.Add(timesheetToSave);
					break;
				case TimesheetStatus.Pending:
					timesheetToSave.ObjectId = Guid.NewGuid().ToString("N");
					Logger.Debug(DEBUG_TAG, string.Format("Timesheet {0} Status is {1} Creating a new and setting status to Unsigned", timesheetToSave.ObjectId, timesheetToSave.Status));
					await this.serverConnection.CreateTimesheet(authorization.CurrentUserId, timesheetToSave);
					this.PendingTimesheets.Remove(timesheetToSave);
					timesheetToSave.Status = TimesheetStatus.Unsigned;
					this.UnsignedTimesheets.Add(timesheetToSave);
					break;
				case TimesheetStatus.Rejected:
					Logger.Debug(DEBUG_TAG, string.Format("Timesheet {0} Status is {1} Editing existing and setting status to Unsigned", timesheetToSave.ObjectId, timesheetToSave.Status));
					// Rejected timesheets keep their id and are edited in place on the server,
					// then moved to Unsigned.
					await this.serverConnection.EditTimesheet(timesheetToSave);
					this.RejectedTimesheets.Remove(timesheetToSave);
					timesheetToSave.Status = TimesheetStatus.Unsigned;
					this.UnsignedTimesheets.Add(timesheetToSave);
					break;
				case TimesheetStatus.Unsigned:
					Logger.Debug(DEBUG_TAG, string.Format("Timesheet {0} Status is {1} Editing existing and setting status to Unsigned", timesheetToSave.ObjectId, timesheetToSave.Status));
					// Unsigned timesheets are edited in place and stay in Unsigned.
					await this.serverConnection.EditTimesheet(timesheetToSave);
					// Signed and Cosigned timesheets match no case, so nothing is sent to the
					// server.
					break;
			}
		}

		/// <summary>
		/// Calls Server to reset whole timesheet for a specific client and month. It then returns the new timesheet
		/// </summary>
		/// <param name="detailedTimesheet">Specific timesheet for client and month</param>
		/// <returns>New blank timesheet</returns>
		public async Task<Timesheet?> ResetTimesheet(Timesheet detailedTimesheet, IPersonalAssistanceAuthorization authorization)
		{
			// Requires a live server connection and a previous load; both checks run before
			// anything is deleted.
			var connectionStatus = await this.connectionStatusManager.GetConnectionStatus<ServerConnection>(doHeartbeat: true);
			if (connectionStatus != SharedCore.Server.ServerConnectionState.ServerAndInternetOnline)
			{
				throw new SharedCoreException(SharedCoreErrorCode.NOT_CONNECTED_TO_SERVER);
			}

			if (this.HasLoadedFromServer == false)
			{
				throw new ArgumentException($"Unable to reset timesheet due to: {nameof(this.HasLoadedFromServer)}={this.HasLoadedFromServer}");
			}

			//There is a case when a timesheet has not been started and the user want to reset the timesheet. If the object is a new Timesheet (not started timesheet), 
			//the ObjectId is empty and doesn't exist on the server, so there is no need to delete the Timesheet on the server
			if (!string.IsNullOrWhiteSpace(detailedTimesheet.ObjectId))
			{
				// The server delete happens before the reload, so the reload no longer returns the
				// old timesheet.
				await this.serverConnection.DeleteTimesheet(detailedTimesheet.ObjectId);
			}

			// Client, year and month are copied before the reload, because the reload replaces all
			// collections.
			string clientId = detailedTimesheet.ClientId;
			int year = detailedTimesheet.Year;
			int month = detailedTimesheet.Month;

			// Reloads every collection from the server; this can throw, leaving the deletion
			// already done.
			await this.LoadTimesheets(authorization);

			List<Timesheet> timesheetsfound = new List<Timesheet>();

			if (this.PendingTimesheets.Exists(timesheet => timesheet.Year == year && timesheet.Month == month && timesheet.ClientId == clientId ))
			{
				timesheetsfound.AddRange(this.PendingTimesheets.FindAll(timesheet => timesheet.Year == year && timesheet.Month == month && timesheet.ClientId == clientId));
			}

			if (this.AwaitingTimesheets.Exists(timesheet => timesheet.Year == year && timesheet.Month == month && timesheet.ClientId == clientId))
			{
				// An Awaiting match is returned ahead of any Pending match.
				return this.AwaitingTimesheets.Find(timesheet => timesheet.Year == year && timesheet.Month == month && timesheet.ClientId == clientId);
			}

			if (timesheetsfound.Count > 1)
			{
				Logger.Warn( DEBUG_TAG, "WARNING: Multiple Timesheets returned when Restting timesheet, this shouldnt happen." );
			}

			// Returns the first Pending match, or null when neither Pending nor Awaiting holds one
			// for this client and month.
			return timesheetsfound.FirstOrDefault();
		}
	}
}
