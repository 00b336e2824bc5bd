namespace DalviDex.AssistedLiving.PersonalAssistance
{
	using System.Threading.Tasks;
	using SharedCore.Helpers;
	using SharedCore.ResourcePermissions;
	using SharedCore.ResourcePermissions.Model;
	using SharedCore.Server;
	using SharedCore.Settings;

	using SharedCore.Storage.BaseSQLite;
	using SQLite;

	using DalviDex.AssistedLiving.Authorization;
	using DalviDex.AssistedLiving.DigitalKey;
	using DalviDex.AssistedLiving.PersonalAssistance.Authorization;
	using DalviDex.AssistedLiving.PersonalAssistance.Model;
	using DalviDex.AssistedLiving.PersonalAssistance.ResourcePermissions;
	using DalviDex.AssistedLiving.PersonalAssistance.Server;
	using DalviDex.AssistedLiving.PersonalAssistance.Workspace;
	using DalviDex.AssistedLiving.TimeAndAttendance.Model.Cache;

	/// <summary>
	/// Class responsible for setting up the Personal Assistance module.
	/// </summary>
	public class PersonalAssistanceManager
	{
		private readonly IConnectionStatusManager connectionStatus;
		private readonly IPermissionManager permissions;
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DalviDex.AssistedLiving.PersonalAssistance.PersonalAssistanceManager"/> class.
		/// </summary>
		/// <param name="timeAndAttendanceSyncManager">Time and attendance sync manager.</param>
		/// <param name="authorization">Authorization.</param>
		/// <param name="baseSQLiteStorage">Base SQLite storage.</param>
		/// <param name="settings">Settings.</param>
		/// <param name="connectionStatusManager">connectionStatusManager.</param>
		/// <param name="permissionManager">permissionManager.</param>
		public PersonalAssistanceManager(ITimeAndAttendanceSyncManager timeAndAttendanceSyncManager, IAssistedLivingAuthorization authorization, IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settings, IConnectionStatusManager connectionStatusManager, IPermissionManager permissionManager)
		{
			// Keeps the connection status manager so Initialize can register the server connection
			// with it.
			this.connectionStatus = connectionStatusManager;
			this.permissions = permissionManager;
			// Authorization is built first because ServerConnection takes it as a constructor
			// argument on the next lines.
			this.Authorization = new PersonalAssistanceAuthorization(authorization, permissions);
			this.Model = new ModelManager(baseSQLiteStorage, settings);
			this.Server = new ServerConnection(this.Authorization, settings);
			// The timesheet manager shares this module's server connection, connection status
			// manager and permission manager.
			this.TimesheetManager = new TimesheetManager(Server, connectionStatus, permissions);
			// The time and attendance sync manager calls back into this module to ask whether its
			// cache depends on Personal Assistance data.
			timeAndAttendanceSyncManager.OnExternalCacheDependecy += TimeAndAttendanceSyncManager_OnExternalCacheDependecy;
		}

		/// <summary>
		/// Gets the authorization.
		/// This class is responsible for creating particle authorization object based on Assisted Living Authorization object
		/// that is passed through imports to this class
		/// </summary>
		/// <value>The authorization.</value>
		public IPersonalAssistanceAuthorization Authorization { get; }

		/// <summary>
		/// Gets the server.
		/// This class is responsible for managing comunication with the server (both downloads and uploads)
		/// </summary>
		/// <value>The server.</value>
		public ServerConnection Server { get; }

		/// <summary>
		/// Gets the model.
		/// This class is responsible for managing local storage
		/// </summary>
		/// <value>The model.</value>
		public ModelManager Model { get; }

		public TimesheetManager TimesheetManager { get; }

		/// <summary>
		/// Initialize the PA Manager with all default values, (called from App.Setup())
		/// </summary>
		/// <returns></returns>
		public Task Initialize()
		{
			// The server is set up before it is added to the connection status manager, so status
			// checks see a configured server.
			this.Server.Setup();
			connectionStatus.AddServer(this.Server);
			// Registers the Personal Assistance permission types with the permission manager, so
			// permission checks can refer to them.
			PersonalAssistancePermissionType.RegisterPermisstionTypes(permissions);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Clears all loaded timesheets and the loaded flag; no server call is made.
		/// </summary>
		public Task Reset()
		{
			this.TimesheetManager.ResetWorkspace();
			return Task.CompletedTask;
		}

		/// <summary>
		/// Answers the sync manager's dependency query: true only when the current user holds the
		/// Personal Assistance permission in the current organization.
		/// </summary>
		private Task<bool> TimeAndAttendanceSyncManager_OnExternalCacheDependecy()
		{
			return this.permissions.HasPermission(PersonalAssistancePermissionType.PersonalAssistance, this.Authorization.CurrentUserId, this.Authorization.CurrentOrganizationId);
		}
	}
}
