/*
 * Holds the active access schedule for the current organization and decides whether lock access is
 * allowed now under it. Schedules come from ModelManager by the authorized organization id, and
 * the first one becomes active. OnAccessesChanged only reloads the schedule, while
 * LoadLockAccessSchedule reloads and evaluates it. Evaluation takes internet UTC time, shifts it
 * into the server time zone from settings and grants access if the time of day falls within any
 * schedule item. The result is stored on the schedule, and LockAccessScheduleStateChanged fires
 * only when it differs from the stored state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TimeZoneConverter;
using DalviDex.AssistedLiving.DigitalKey.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.DigitalKey.Workspace
{
	public class WorkspaceManager
	{
		const string DEBUG_TAG = nameof(WorkspaceManager);


		protected SemaphoreSlim UpdateCollectionMutex;


		public event EventHandler<LockAccessScheduleState> LockAccessScheduleStateChanged;
		public event EventHandler<LockBatteryStatusChangedEventArgs> LockBatteryStatusChanged;

		protected object pendingWorkshiftLock = new object();

		private readonly ModelManager modelManager;
		private readonly IConnectionStatusManager connectionStatus;
		private readonly ISettingsManager settingsManager;
		private readonly IDigitalKeyAuthorization resourceAuthorization;

		/// <summary>
		/// Null means no schedule is active, and EvaluateLockAccessSchedule treats null as granted.
		/// </summary>
		public LockAccessSchedule ActiveLockAccessSchedules { get; internal set; }

		internal WorkspaceManager(IDigitalKeyAuthorization authorization, ModelManager model, IConnectionStatusManager connectionStatusManager, ISettingsManager settings)
		{
			UpdateCollectionMutex = new SemaphoreSlim(1);
			resourceAuthorization = authorization;
			modelManager = model;
			connectionStatus = connectionStatusManager;
			settingsManager = settings;
			ActiveLockAccessSchedules = null;


			modelManager.LockBatteryStatusChanged += ModelManager_LockBatteryStatusChanged;
		}


		/// <summary>
		/// Reloads without evaluating, so no state change event fires until the schedule is
		/// evaluated.
		/// </summary>
		internal async Task OnAccessesChanged()
		{
			Logger.Info(DEBUG_TAG, "Detected updated Accesses from CacheManager, Reloading LockSchedules...");
			LockAccessScheduleCollection lockAccressScheduleForOrganization = await modelManager.GetLockAccessSchedulesByOrganisationId(resourceAuthorization.CurrentOrganizationId);
			// FirstOrDefault yields null when the organization has no schedules, and a null
			// schedule later evaluates as granted.
			ActiveLockAccessSchedules = lockAccressScheduleForOrganization.FirstOrDefault();
			Logger.Info(DEBUG_TAG, $"Loading schedule complete found {lockAccressScheduleForOrganization.Count} schedules, selected the first");
		}

		public Task Initialize()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// After a reset, evaluating the active schedule returns granted until a reload selects a
		/// schedule again.
		/// </summary>
		internal void ResetWorkspace()
		{
			ActiveLockAccessSchedules = null;
		}

		private void ModelManager_LockBatteryStatusChanged(object sender, Model.Lock lockDeviceWithChangedBatteryStatus)
		{
			// Null locks are dropped, so subscribers never receive a null UpdatedLock from this
			// handler.
			if (LockBatteryStatusChanged != null && lockDeviceWithChangedBatteryStatus != null)
			{
				LockBatteryStatusChanged(this, new LockBatteryStatusChangedEventArgs(lockDeviceWithChangedBatteryStatus));
			}
		}

		public async Task LoadLockAccessSchedule()
		{
			LockAccessScheduleCollection lockAccressScheduleForOrganization = await modelManager.GetLockAccessSchedulesByOrganisationId(resourceAuthorization.CurrentOrganizationId);
			ActiveLockAccessSchedules = lockAccressScheduleForOrganization.FirstOrDefault();
			await EvaluateLockAccessSchedule(ActiveLockAccessSchedules);
			Logger.Info(DEBUG_TAG, $"Loading schedule complete found {lockAccressScheduleForOrganization.Count} schedules, selected the first");
		}

		/// <summary>
		/// A null schedule returns Granted at once, without storing a state or raising the event.
		/// Every other path stores its result on the schedule.
		/// </summary>
		public async Task<LockAccessScheduleState> EvaluateLockAccessSchedule(LockAccessSchedule lockAccessSchedule)
		{

			// Stays denied unless the item list is empty or an item window matches.
			LockAccessScheduleState newState = LockAccessScheduleState.DeniedAccordningToSchedule;

			if (lockAccessSchedule == null)
			{
				// No schedule
				return LockAccessScheduleState.Granted;
			}
			else if (lockAccessSchedule.Items.Count <= 0)
			{
				// No rules defined
				newState = LockAccessScheduleState.Granted;
			}
			else
			{
				Logger.Info(DEBUG_TAG, "Evaluating LockAccessScheduleState...");
				DateTime currentUTCTime = await TimeManager.GetInternetUtcTime(connectionStatus);
				// A DateTime.MinValue result from the time lookup is treated as failure, which
				// denies access.
				if (currentUTCTime != DateTime.MinValue)
				{
					var timezoneid = settingsManager.GetCoreSetting<string>(AssistedLiving.Settings.AssistedLivingSettingTypes.ServerTimeZoneInfoId);
					Logger.Info(DEBUG_TAG, $"Trying to find timezone from id {timezoneid}");
					var timeZone = TZConvert.GetTimeZoneInfo(settingsManager.GetCoreSetting<string>(AssistedLiving.Settings.AssistedLivingSettingTypes.ServerTimeZoneInfoId));

					Logger.Info(DEBUG_TAG, $"Calculating using timezone {timeZone.Id} from setting with offset {timeZone.GetUtcOffset(currentUTCTime).TotalHours} hours (Is Daylight? {timeZone.IsDaylightSavingTime(currentUTCTime)}), device local timezone {TimeZoneInfo.Local.Id}");

					// The offset is taken at the current instant, so daylight saving is applied.
					// For example, 22:30 UTC with a +2 hour offset gives 00:30, and only that time
					// of day is compared.
					DateTime adjustedTime = currentUTCTime.AddHours(timeZone.GetUtcOffset(currentUTCTime).TotalHours);
					// Check if time is between any schedule items, bail out on first success, if not go with denied
					foreach (LockAccessScheduleItem item in lockAccessSchedule.Items)
					{
						// Any one matching item grants access, so the order of the items does not
						// change the result.
						if (DateTimeHandler.IsTimeBetween(adjustedTime.TimeOfDay, item.StartTime, item.EndTime))
						{
							Logger.Info(DEBUG_TAG, $"Settings granted since {adjustedTime.TimeOfDay} was between start: {item.StartTime} and end: {item.EndTime}");
							newState = LockAccessScheduleState.Granted;
							break;
						}
					}
				}
				else
				{
					// Failed to check if time correct
					newState = LockAccessScheduleState.DeniedUnableToVerifyTime;
				}
			}
			// Comparing with the stored state stops repeated evaluations that give the same result
			// from raising the event again.
			if (lockAccessSchedule.LastLockAccessScheduleEvaluationState != newState)
			{
				Logger.Info(DEBUG_TAG, $"LockAccessScheduleState has changed. From: {lockAccessSchedule.LastLockAccessScheduleEvaluationState} to {newState}");
				lockAccessSchedule.LastLockAccessScheduleEvaluationState = newState;
				LockAccessScheduleStateChanged?.Invoke(this, newState);
			}
			else
			{
				Logger.Info(DEBUG_TAG, $"LockAccessScheduleState is keeping current state: {lockAccessSchedule.LastLockAccessScheduleEvaluationState}");
			}

			return lockAccessSchedule.LastLockAccessScheduleEvaluationState;
		}
	}
}
