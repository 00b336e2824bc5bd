/*
 * Static helpers that sit between the lock-control pages and the request pipeline. Lookup methods
 * build a request carrying a token, send it through AbstractDalviDexSharedUI.Core.ProcessRequest
 * and unwrap the response collection, while the Do*Operation methods run a lock action inside a
 * retry loop. In those loops any exception goes to HandleLockControlExceptionAndRetries, which
 * logs it, classifies it by error code and either offers a retry sheet through
 * ShowBluetoothRetryInformation or shows an error alert; its bool decides whether the loop tries
 * again. Lock-control responses then pass through FinishUpLockControlResponse, which shows battery
 * warnings, lock or unlock failure alerts, optional depassivation, a critical firmware popup and
 * B3FOTA steps, in that order. Cancel support adds a handler to the navigation service's
 * ProgressCanceled event that cancels the pending request; App is an alias for
 * SharedUI.SharedAppUI, so App.Current and SharedUI.SharedAppUI.Current name the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedUI;
using SharedUI.Controls.InformationSegments;
using SharedUI.Pages;
using SharedUI.Popup;
using SharedUI.PopUp;
using Xamarin.Forms;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Extensions;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using TellaRen.Exceptions;
using DalviDexSharedUI.Appearance;
using DalviDexSharedUI.Pages;
using App = SharedUI.SharedAppUI;
using Resources = SharedResources.Resources;

namespace DalviDexSharedUI.Helpers
{
	/// <summary>
	/// Every member is static, so the class is used without an instance and holds no state beyond
	/// the logging tag.
	/// </summary>
	public class Common
	{
		/// <summary>
		/// Tag passed to every Logger call in this class so its log lines can be told apart.
		/// </summary>
		private const String DEBUG_TAG = "Helpers.Common";

		/// <summary>
		/// Returns the ids of the clients on whose behalf the lock may be operated, chosen by the
		/// lock's category. selectedObjectHolderId is the holder the user picked, read as a
		/// location, key safe or medicine cabinet id depending on that category. Only the KEYSAFE
		/// and MEDICINECABINET cases call the server.
		/// </summary>
		public static async Task<List<String>> GetClientsConnectedToLock(Lock lockDevice, String selectedObjectHolderId)
		{
			//if lock is disconnected it cannot be operated on by anyone, return empty
			if (lockDevice.Disconnected)
			{
				// A disconnected lock gives an empty list before its category is even looked at.
				return new List<String>();
			}

			if (lockDevice.Category == LockCategoryType.LOCATION)
			{
				//if lock is connected to a location it always uses the selectedObjectHolderId.
				return new List<String>() { selectedObjectHolderId };
			}

			if (lockDevice.Category == LockCategoryType.KEYSAFE)
			{
				// The holder id is sent as the key safe id; each returned client contributes its
				// ObjectId, so a key safe with three assigned clients yields a three-element list.
				GetClientsByKeySafeRequest getClientsRequest = new GetClientsByKeySafeRequest { Token = await App.AppToken(), KeySafeId = selectedObjectHolderId };
				GetClientsResponse response = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsByKeySafeRequest, GetClientsResponse>(getClientsRequest);
				//Return all ObjectIds from response
				return response.Clients.Select(client => client.ObjectId).ToList();
			}

			// CLIENT locks give an empty list here, the same value as a disconnected lock.
			if (lockDevice.Category == LockCategoryType.CLIENT)
			{
				return new List<String>();
			}

			if (lockDevice.Category == LockCategoryType.MEDICINECABINET)
			{
				// Same as the key safe case, with the holder id sent as the medicine cabinet id.
				GetClientsByMedicineCabinetRequest getClientsRequest = new GetClientsByMedicineCabinetRequest { Token = await App.AppToken(), MedicineCabinetId = selectedObjectHolderId };
				GetClientsResponse response = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsByMedicineCabinetRequest, GetClientsResponse>(getClientsRequest);
				//Return all ObjectIds from response
				return response.Clients.Select(client => client.ObjectId).ToList();
			}
			// Fallback for any category not matched above.
			return new List<String>();
		}

		/// <summary>
		/// Helper method to find clients that are assigned to a specific lock via 
		/// client to lock, key safe to lock and medicine cabinet to lock relations
		/// </summary>
		/// <param name="lockId"></param>
		/// <returns></returns>
		public static async Task<ClientCollection> FindClientsForLock(String lockId)
		{
			// Results are collected from three relations in order: direct client-to-lock, then the
			// clients of every key safe on the lock, then the clients of every medicine cabinet on
			// the lock. Nothing is deduplicated, so a client reachable through two relations
			// appears twice in the collection.
			ClientCollection clients = new ClientCollection();

			//Clients by client to lock
			GetClientsByLockRequest getClientsByLockRequest = new GetClientsByLockRequest { Token = await App.AppToken(), LockId = lockId };
			GetClientsResponse getClientsResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsByLockRequest, GetClientsResponse>(getClientsByLockRequest);
			clients.AddRange(getClientsResponse.Clients);

			//Clients by key safe to lock
			GetKeySafesByLockRequest getKeySafeLockRequest = new GetKeySafesByLockRequest { Token = await App.AppToken(), LockId = lockId };
			// Fetching key safe clients costs one extra round trip per key safe; with two key
			// safes this step makes three requests in total.
			GetKeySafesResponse getLockKeySafesResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetKeySafesByLockRequest, GetKeySafesResponse>(getKeySafeLockRequest);
			foreach (KeySafe keysafe in getLockKeySafesResponse.KeySafes)
			{
				// A fresh token is fetched for each request inside the loop.
				GetClientsByKeySafeRequest getClientsRequest = new GetClientsByKeySafeRequest { Token = await App.AppToken(), KeySafeId = keysafe.ObjectId };
				GetClientsResponse response = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsByKeySafeRequest, GetClientsResponse>(getClientsRequest);
				clients.AddRange(response.Clients);
			}

			//Clients by medicine cabinets
			GetMedicineCabinetsByLockRequest getMedicsRequest = new GetMedicineCabinetsByLockRequest { Token = await App.AppToken(), LockId = lockId };
			// As with key safes, one request lists the cabinets and then one request per cabinet
			// lists its clients.
			GetMedicineCabinetsResponse getMedicsResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetMedicineCabinetsByLockRequest, GetMedicineCabinetsResponse>(getMedicsRequest);
			foreach (MedicineCabinet medic in getMedicsResponse.MedicineCabinets)
			{
				GetClientsByMedicineCabinetRequest getClientsRequest = new GetClientsByMedicineCabinetRequest { Token = await App.AppToken(), MedicineCabinetId = medic.ObjectId };
				GetClientsResponse response = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsByMedicineCabinetRequest, GetClientsResponse>(getClientsRequest);
				clients.AddRange(response.Clients);
			}

			return clients;
		}

		/// <summary>
		/// Helper method to find all locations that are assigned to a lock
		/// </summary>
		/// <param name="lockId"></param>
		/// <returns></returns>
		public static async Task<LocationCollection> FindLocationsForLock(String lockId)
		{
			// Passes the server's Locations collection straight through to the caller.
			GetLocationsByLockRequest getLocationsRequest = new GetLocationsByLockRequest { Token = await App.AppToken(), LockId = lockId };
			GetLocationsResponse getLocationsResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLocationsByLockRequest, GetLocationsResponse>(getLocationsRequest);

			return getLocationsResponse.Locations;
		}

		/// <summary>
		/// Helper method to find all medicine cabinets that are assigned to a lock
		/// </summary>
		/// <param name="lockId"></param>
		/// <returns></returns>
		public static async Task<MedicineCabinetCollection> FindMedicineCabinetsForLock(String lockId)
		{
			// Passes the server's MedicineCabinets collection straight through to the caller.
			GetMedicineCabinetsByLockRequest getMedicineCabinetsRequest = new GetMedicineCabinetsByLockRequest { Token = await App.AppToken(), LockId = lockId };
			GetMedicineCabinetsResponse getMedicineCabinetsResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetMedicineCabinetsByLockRequest, GetMedicineCabinetsResponse>(getMedicineCabinetsRequest);

			return getMedicineCabinetsResponse.MedicineCabinets;
		}

		/// <summary>
		/// Helper method to find the first key safe that is assigned to a lock
		/// </summary>
		/// <param name="lockId"></param>
		/// <returns></returns>
		public static async Task<KeySafe> FindKeySafeByLockId(String lockId)
		{
			//Key safe by key safe to lock
			GetKeySafesByLockRequest getKeySafeLockRequest = new GetKeySafesByLockRequest { Token = await App.AppToken(), LockId = lockId };
			GetKeySafesResponse getLockKeySafesResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetKeySafesByLockRequest, GetKeySafesResponse>(getKeySafeLockRequest);

			// A null or empty KeySafes list gives null, so callers have to handle a null key safe;
			// when several key safes are linked only the first is returned.
			if (getLockKeySafesResponse.KeySafes != null && getLockKeySafesResponse.KeySafes.Count > 0)
			{
				return getLockKeySafesResponse.KeySafes.First();
			}
			return null;
		}

		/// <summary>
		/// Helper method to find a specific lock bu lock id
		/// </summary>
		/// <param name="lockId">The id you want to find</param>
		/// <returns></returns>
		public static async Task<DalviDex.AssistedLiving.DigitalKey.Model.Lock> FindLockByLockId(String lockId)
		{
			GetLockByObjectIdRequest getByLockRequest = new GetLockByObjectIdRequest { Token = await App.AppToken(), LockId = lockId };
			DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse getByLockesponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLockByObjectIdRequest, DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse>(getByLockRequest);

			// Returns the first lock in the response, or null when the list is empty.
			if (getByLockesponse.Locks.Count > 0)
			{
				return getByLockesponse.Locks[0];
			}
			return null;
		}

		/// <summary>
		/// Helper method to find a specific client bu client id
		/// </summary>
		/// <param name="clientId">The id you want to find</param>
		/// <returns></returns>
		public static Task<DalviDex.AssistedLiving.Model.Client> FindClientByClientId(String clientId)
		{
			// Not an async method: it forwards the task from the assisted-living model lookup
			// instead of building a request, so no app token is fetched here.
			return AbstractDalviDexSharedUI.Core.AssistedLivingManager.Model.GetClientByObjectId(clientId);
		}

		/// <summary>
		/// Helper method to find clients that are assigned to a specific medicine cabinet
		/// </summary>
		/// <param name="medicineCabinetId"></param>
		/// <returns></returns>
		public static async Task<ClientCollection> FindClientsByMedicineCabinetId(String medicineCabinetId)
		{
			// Passes the response's Clients collection straight through to the caller.
			GetClientsByMedicineCabinetRequest getClientsRequest = new GetClientsByMedicineCabinetRequest { Token = await App.AppToken(), MedicineCabinetId = medicineCabinetId };
			GetClientsResponse getClientsResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsByMedicineCabinetRequest, GetClientsResponse>(getClientsRequest);

			return getClientsResponse.Clients;
		}

		/// <summary>
		/// Helper method to find a specific location bu location id
		/// </summary>
		/// <param name="locationId">The id you want to find</param>
		/// <returns></returns>
		public static async Task<Location> FindLocationByLocationId(String locationId)
		{
			GetLocationsByObjectIdRequest getLocationIdRequest = new GetLocationsByObjectIdRequest { Token = await App.AppToken(), LocationId = locationId };
			GetLocationsResponse getLocationResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLocationsByObjectIdRequest, GetLocationsResponse>(getLocationIdRequest);
			// A null or empty Locations list gives null; otherwise the first location is returned.
			if (getLocationResponse.Locations != null && getLocationResponse.Locations.Count > 0)
			{
				return getLocationResponse.Locations.First();
			}
			return null;
		}

		/// <summary>
		/// Helper method to find locks based on client id
		/// </summary>
		/// <param name="clientId"></param>
		/// <returns></returns>
		public static async Task<LockCollection> FindLocksByClientId(String clientId)
		{
			// The four FindLocksBy* methods differ only in request type and in which id property
			// is set; each returns the Locks collection of the shared GetLocksResponse type.
			GetLocksByClientRequest getByClientRequest = new GetLocksByClientRequest { Token = await App.AppToken(), ClientId = clientId };
			DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse getByClientResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLocksByClientRequest, DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse>(getByClientRequest);
			return getByClientResponse.Locks;
		}

		/// <summary>
		/// Helper method to find locks based on location id
		/// </summary>
		/// <param name="locationId"></param>
		/// <returns></returns>
		public static async Task<LockCollection> FindLocksByLocationId(String locationId)
		{
			GetLocksByLocationRequest getByLocationRequest = new GetLocksByLocationRequest { Token = await App.AppToken(), LocationId = locationId };
			DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse getByLocationResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLocksByLocationRequest, DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse>(getByLocationRequest);

			return getByLocationResponse.Locks;
		}

		/// <summary>
		/// Helper method to find locks based on medicine cabinet id
		/// </summary>
		/// <param name="medicineCabinetId"></param>
		/// <returns></returns>
		public static async Task<LockCollection> FindLocksByMedicineCabinetId(String medicineCabinetId)
		{
			GetLocksByMedicineCabinetRequest getByMedicineCabinetRequest = new GetLocksByMedicineCabinetRequest { Token = await App.AppToken(), MedicineCabinetId = medicineCabinetId };
			DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse getByMedicineCabinetResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLocksByMedicineCabinetRequest, DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse>(getByMedicineCabinetRequest);

			return getByMedicineCabinetResponse.Locks;
		}

		/// <summary>
		/// Helper method to find locks based on key safe id
		/// </summary>
		/// <param name="keySafeId"></param>
		/// <returns></returns>
		public static async Task<LockCollection> FindLocksByKeySafeId(String keySafeId)
		{
			GetLocksByKeySafeRequest getByKeySafeRequest = new GetLocksByKeySafeRequest { Token = await App.AppToken(), KeySafeId = keySafeId };
			DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse getByKeySafeResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLocksByKeySafeRequest, DalviDex.AssistedLiving.DigitalKey.Response.GetLocksResponse>(getByKeySafeRequest);

			return getByKeySafeResponse.Locks;
		}

		/// <summary>
		/// Gets the lock troubleshooting message.
		/// </summary>
		/// <returns>The lock troubleshooting message.</returns>
		/// <param name="lockDevice">Lock device.</param>
		private static String GetLockOperationTroubleshootingMessage(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice)
		{
			string customMessage =
			$"{ Resources.SharedResource.TextLockOperationTroubleshootingMessageLine1}{Environment.NewLine}{Environment.NewLine}" +
			$"{ Resources.SharedResource.TextLockOperationTroubleshootingMessageLine2}{Environment.NewLine}" +
			$"{Resources.SharedResource.TextLockOperationTroubleshootingMessageLine3}{Environment.NewLine}";

			if (lockDevice.ManualWakeUp)
			{
				customMessage += $"{ Resources.SharedResource.TextLockOperationTroubleshootingMessageLine4}{Environment.NewLine}";
			}

			customMessage +=
				$"{Environment.NewLine}{Resources.SharedResource.TextLockOperationTroubleshootingMessageLine5}{Environment.NewLine}{Environment.NewLine}" +
				$"{ Resources.SharedResource.TextLockOperationTroubleshootingMessageLine6}";

			return customMessage;
		}

		/// <summary>
		/// Shows retry / more information UI and returns if users wants to retry
		/// </summary>
		/// <returns>The bluetooth retry information.</returns>
		public static async Task<bool> HandleLockControlExceptionAndRetries(Exception exception, AbstractRenritoPage page, DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice)
		{
			// Every exception is logged before any dialog, so it is recorded even when the user
			// chooses not to retry.
			Logger.Error(DEBUG_TAG, $"Exception during lock control. Exception: {exception}", exception);

			// Only connection-type failures return the user's retry choice. Every other exception
			// shows an error alert and returns false, which ends the caller's retry loop. The
			// troubleshooting More Info entry is offered only for CLIENT and LOCATION locks.
			if (exception is DigitalKeyException digitalKeyException)
			{
				if (digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_LOCK_CONTROLREQUEST_CONNECTIONIMPOSSIBLE)
				{
					// Connection-impossible is the only case that replaces the sheet's default
					// title, here with TextConnectionFailed.
					return await ShowBluetoothRetryInformation(page, lockDevice, lockDevice.Category == LockCategoryType.CLIENT || lockDevice.Category == LockCategoryType.LOCATION, Resources.SharedResource.TextConnectionFailed);
				}
				else if (digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_FAIL
					  || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_PERIPHERALISDISCONNECTED
					  || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_ATTRIBUTETABLEREADFAILED
					  || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_SERVICEINFONOTFOUND
					  || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_SERVICESDISCOVERYFAILED
					  || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_SERVICESDISCOVERYNOSERVICES
					  || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_CHARACTERISTICDISCOVERYNOCHARACTERISTICS
					  || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_CHARACTERISTICDISCOVERYFAILED)
				{
					// BLE central-device failures use the default retry title, which
					// ShowBluetoothRetryInformation picks when String.Empty is passed.
					return await ShowBluetoothRetryInformation(page, lockDevice, lockDevice.Category == LockCategoryType.CLIENT || lockDevice.Category == LockCategoryType.LOCATION, String.Empty);
				}
				else
				{
					await App.Current.NavigationService.ShowErrorAlert(page, digitalKeyException);
					return false;
				}
			}
			else if (exception is SharedCoreException sharedCoreException)
			{
				// A request timeout is treated like a Bluetooth failure and offers a retry; any
				// other SharedCore error code only shows an alert.
				if (sharedCoreException.GetEnumErrorCode() == SharedCoreErrorCode.REQUEST_TIMEOUT)
				{
					return await ShowBluetoothRetryInformation(page, lockDevice, lockDevice.Category == LockCategoryType.CLIENT || lockDevice.Category == LockCategoryType.LOCATION, String.Empty);
				}
				else
				{
					await App.Current.NavigationService.ShowErrorAlert(page, sharedCoreException);
					return false;
				}
			}
			else
			{
				// Exceptions of any other type cannot be retried from here.
				await App.Current.NavigationService.ShowErrorAlert(page, exception);
				return false;
			}
		}

		/// <summary>
		/// Finishes up lock control request response. Will also trigger a 
		/// depassivation UI dialog if the response recommends it.
		/// </summary>
		/// <returns>The up lock control response.</returns>
		/// <param name="clientIds">Client identifiers.</param>
		/// <param name="op">Op.</param>
		/// <param name="response">Response.</param>
		/// <param name="page">Page.</param>
		/// <returns>bool. if true, then a retry of request operation will be performed</returns>
		public static async Task<bool> FinishUpLockControlResponse(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientIds, LockControlRequestType op, LockControlResponse response, AbstractRenritoPage page,
			bool skipCriticalFirmwareCheck = false, bool skipB3fotaApplyCheck = false, bool skipB3fotaSubseqTransfer = false)
		{
			// Returns true for every non-null response, including the early return after the
			// firmware popup, and false only when response is null; the Do*Operation methods in
			// this class await it without using the result. Each step awaits its dialog before the
			// next step begins.
			if (response != null)
			{
				// For ACUTE or CRITICAL status a battery popup is shown and awaited before the
				// lock result alerts.
				if (response.BatteryStatus == BatteryStatus.CRITICAL || response.BatteryStatus == BatteryStatus.ACUTE)
				{
					String batteryDescription = String.Empty;
					String message = Resources.SharedResource.TextAppInfoMakeSureToReplaceBattery;
					// The casts truncate: 1 day 6 hours gives TotalDays 1.25, so the day count is
					// 1; 20 hours gives a day count of 0 and an hour count of 20, which selects
					// the hours wording below.
					int timeUntilBlockedDays = (int)response.TimeUntilLockOperationAreBlocked.TotalDays;
					int timeUntilBlockedHours = (int)response.TimeUntilLockOperationAreBlocked.TotalHours;

					if (response.BatteryStatus == BatteryStatus.ACUTE)
					{
						batteryDescription = Resources.SharedResource.TextAppInfoBatteryAcute;
					}
					else if (response.BatteryStatus == BatteryStatus.CRITICAL)
					{
						batteryDescription = Resources.SharedResource.TextAppInfoBatteryCritical;
					}

					// When the server asks for the blocking warning, both header and message are
					// replaced by countdown text, overriding the battery description and the
					// replace-battery message set above.
					if (response.ShowLockOperationBlockingWarning)
					{
						// Example: 36 hours left gives 1 day and the days text; 5 hours left gives
						// 0 days and the hours text with 5. With under one hour left both counts
						// are 0 and the hours text shows 0.
						if (timeUntilBlockedDays > 0)
						{
							batteryDescription = string.Format(Resources.SharedResource.TextLockDischargedWarningHeaderDays, timeUntilBlockedDays);
							message = string.Format(Resources.SharedResource.TextLockDischargedWarningMessageDays, timeUntilBlockedDays);
						}
						else
						{
							batteryDescription = string.Format(Resources.SharedResource.TextLockDischargedWarningHeaderHours, timeUntilBlockedHours);
							message = string.Format(Resources.SharedResource.TextLockDischargedWarningMessageHours, timeUntilBlockedHours);
						}
					}

					Logger.Info(DEBUG_TAG, $"Battery status was {response.BatteryStatus}, notify user.");
					ShowMessagePopupPage popup = new ShowMessagePopupPage(batteryDescription, message, Resources.SharedResource.ButtonClose, SharedControls.LoadImageSource(Appearance.DalviDexSharedImages.LockBatteryWarnings))
					{
						AutomationId = AutomationIds.DalviDexShared.CriticalBatteryLocksWarningPopup
					};
					// Awaited before continuing, so the alerts below follow the battery popup
					// instead of appearing alongside it.
					await SharedUI.SharedAppUI.Current.NavigationService.PushPopupAndWaitForFinish(popup, -1);
				}

				// The lock-failure reminder needs the CoreInfo setting (a null CoreInfo counts as
				// disabled), a LOCK operation and an unsuccessful engine run. An unlock failure is
				// reported regardless of that setting. UNLOCK_AND_LOCK gets neither alert and
				// falls through to the debug log.
				if ((AbstractDalviDexSharedUI.Core.CoreInfo?.LockingFailedWarningDialogEnabled ?? false) && op == LockControlRequestType.LOCK && !response.LockEngineControlSuccessfull)
				{
					Logger.Info(DEBUG_TAG, $"Reminding user to check that lock has locked properly");
					await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(page, Resources.SharedResource.TextVerifyLockSucess);
				}
				else if (op == LockControlRequestType.UNLOCK && !response.LockEngineControlSuccessfull)
				{
					Logger.Info(DEBUG_TAG, $"Notify user that unlock probably has failed.");
					await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(page, Resources.SharedResource.TextUnlockFailed);
				}
				else
				{
					Logger.Debug(DEBUG_TAG, $"No locking failed dialog was displayed due to: LockingFailedWarningDialogEnabled: {AbstractDalviDexSharedUI.Core.CoreInfo?.LockingFailedWarningDialogEnabled} Operation: {op} LockingSuccessful: {response.LockEngineControlSuccessfull}");
				}

				// Depassivation runs inside this call when the user agrees, so the firmware and
				// B3FOTA checks below wait until DoLockBatteryDepassivation has returned.
				if (response.AskForDepassivation)
				{
					Logger.Info(DEBUG_TAG, $"Asking user if they want to run depassivation.");
					bool result = await SharedUI.SharedAppUI.Current.NavigationService.AskQuestion(page, Resources.SharedResource.TextDoYouWantExerciseBatteryTitle, Resources.SharedResource.TextDoYouWantExerciseBattery, Resources.SharedResource.TextDoTest, Resources.SharedResource.TextNotNow);
					Logger.Info(DEBUG_TAG, $"User answered: {result}");
					if (result)
					{
						await DoLockBatteryDepassivation(lockDevice, clientIds, op, page);
					}
				}

				// The critical firmware popup is only pushed after UNLOCK or UNLOCK_AND_LOCK, and
				// callers can suppress it with skipCriticalFirmwareCheck. After the popup the
				// method returns at once, so B3FOTA handling is skipped for this response.
				if (!skipCriticalFirmwareCheck && response.CriticalFirmwareUpgradeNeeded)
				{
					if (op == LockControlRequestType.UNLOCK_AND_LOCK || op == LockControlRequestType.UNLOCK)
					{
						var firmwareUpgradePopup = new PerformFirmwareUpgradePopup(lockDevice.ObjectId, clientIds);
						// The popup is initialized before it is pushed.
						await firmwareUpgradePopup.InitializePage();

						await SharedUI.SharedAppUI.Current.NavigationService.PushPopupAsync(firmwareUpgradePopup, true);

						return true;
					}
				}

				// B3FOTA handling applies only when the lock supports it, a transfer started and
				// the operation was not cancelled. Three cases follow: transfer completed (offer
				// to apply), transfer incomplete with firmware not yet applied (start a further
				// transfer in the background), and otherwise (log only).
				if (response.B3fotaSupported && response.B3fotaDidStart && !response.HasBeenCancelled)
				{
					if (response.B3fotaTransferCompleted)
					{
						// Apply the firmware?!
						if (!skipB3fotaApplyCheck && AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization.Permissions.EnableApplyB3FotaFirmware)
						{
							//Confirm to apply the firmware
							bool applyB3FotaFirmwareAnswer = await SharedUI.SharedAppUI.Current.NavigationService.AskQuestion(page, Resources.SharedResource.TextB3FotaApplyFirmwareQuestionTitle,
																Resources.SharedResource.TextB3FotaApplyFirmwareQuestionMessage, Resources.SharedResource.ButtonUpgrade, Resources.SharedResource.TextLater);
							// The question is only asked when skipB3fotaApplyCheck is false and
							// the user's permissions enable applying B3FOTA firmware. The answer
							// is tracked as an analytics event either way, and accepting runs
							// DoB3FotaApplyFirmware with its own progress and retry handling.
							if (applyB3FotaFirmwareAnswer)
							{
                                AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("B3Fota Apply Firmware User Accepted", null);
								await DoB3FotaApplyFirmware(lockDevice, clientIds, page);
							}
							else
							{
                                AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("B3Fota Apply Firmware User Denied", null);
                            }
						}
					}
					else if (!response.B3fotaTransferCompleted && !response.B3fotaFirmwareAlreadyApplied)
					{
						// The background transfer is only started when skipB3fotaSubseqTransfer is
						// false and the operation was UNLOCK or UNLOCK_AND_LOCK.
						if (!skipB3fotaSubseqTransfer)
						{
							Logger.Debug(DEBUG_TAG, $"Injecting post-lock-ctrl ({op}) B3FOTA subseq. transfer?");
							if (op == LockControlRequestType.UNLOCK_AND_LOCK || op == LockControlRequestType.UNLOCK)
							{
								Logger.Debug(DEBUG_TAG, "Inject B3FOTA subseq. transfer");
								// Built with a fresh token and the caller's client list; the
								// inline comments give the reasons for the skip flag and the
								// client ids.
								var b3fotaInjectantRequest = new LockB3fotaTransferRequest
								{
									Token = await App.AppToken(),
									B3fotaSkipInitialTransfer = true,   // Skip the initial transfer since this usually takes a while, and we want to return ASAP from this.
									LockId = lockDevice.ObjectId,
									ClientIds = clientIds               // Pass the client id's locally here so that they don't have to saturate persistence.
								};

								try
								{
									// This is started as a background task and not awaited, so the
									// helper returns without waiting for the transfer. The catch
									// only sees TellaRenException raised while launching it.
									AbstractDalviDexSharedUI.Core.ProcessRequestAsBackgroundTask<LockB3fotaTransferRequest, B3FotaResponse>(b3fotaInjectantRequest).ForgetOrThrow();
								}
								catch (TellaRenException err)
								{
									// A failed launch is only logged as a warning, and the method
									// still returns true.
									Logger.Warn(DEBUG_TAG, "Launch Subseq. B3FOTA failed", err);
								}
							}
						}
					}
					else
					{
						// Reached when the transfer did not complete but the lock reports the
						// firmware as already applied.
						Logger.Info(DEBUG_TAG, "Firmware already applied");
					}

				}

				return true;
			}
			// A null response shows nothing.
			return false;
		}

		/// <summary>
		/// Shows an action sheet and returns the value it resolves to. The Retry segment's function
		/// returns true. With detailedInformation a More Info segment is added whose function opens
		/// the troubleshooting question and returns that question's Retry or Close answer. A blank
		/// or whitespace customTitle falls back to the generic Bluetooth failure title.
		/// </summary>
		public static async Task<bool> ShowBluetoothRetryInformation(Xamarin.Forms.Page page, DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, bool detailedInformation = false, String customTitle = "")
		{
			string retryTitle = !String.IsNullOrWhiteSpace(customTitle) ? customTitle : Resources.SharedResource.TextBluetoothCommunicationFailedRetry;
			var pageToShow = new ActionsheetQuestionPopupPage(retryTitle)
			{

			};
			pageToShow.
				AddSegment(new ActionsheetWithResultSegment<bool>(Resources.SharedResource.TextRetry,
					() => Task.FromResult(true))
					{ AutomationId = AutomationIds.DalviDexShared.LockControlFailedActionsheetQuestionPopupPage.Retry });

			if (detailedInformation)
			{
				pageToShow.
					AddSegment(new ActionsheetWithResultSegment<bool>(Resources.SharedResource.TextMoreInfo,
						() =>
						{
							// The message is built only when More Info is chosen, so it reflects
							// the lock's ManualWakeUp value at that moment.
							String message = GetLockOperationTroubleshootingMessage(lockDevice);

							return SharedUI.SharedAppUI.Current.NavigationService.AskQuestion(page, Resources.SharedResource.TextLockOperationTroubleshootingTitle,
									message, Resources.SharedResource.TextRetry, Resources.SharedResource.ButtonClose);
						})
					{ AutomationId = AutomationIds.DalviDexShared.LockControlFailedActionsheetQuestionPopupPage.MoreInfo });
			}
			return await SharedUI.SharedAppUI.Current.NavigationService.PushActionsheetAsync(pageToShow);
		}

		/// <summary>
		/// Do a medicine cabinet lock operation
		/// </summary>
		public static async Task<bool> DoMedicineCabinetLockOperation(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientIds, String medicineCabinetId, LockControlRequestType op, AbstractRenritoPage page,
			bool skipCriticalFirmwareCheck = false, bool skipB3fotaApplyCheck = false, bool skipB3fotaSubseqTransfer = false)
		{
			// Returns true only when the operation was not cancelled, a response arrived and the
			// lock engine reported success. A declined retry after an exception leaves the
			// response null and gives false.
			bool doRetry = false;
			bool hasBeenCanceled = false;
			LockControlResponse lockControlResponse = null;
			ControlMedicineCabinetLockRequest req = new ControlMedicineCabinetLockRequest
			{
				Token = await App.AppToken(),
				LockId = lockDevice.ObjectId,
				MedicineCabineteId = medicineCabinetId,
				Type = op
			};
			// The caller's client ids are added to the request's own ClientIds list.
			req.ClientIds.AddRange(clientIds);

			//Make it possible to cancel operation
			App.Current.NavigationService.ProgressCanceled += () =>
			{
				// The cancel handler runs on the thread pool. It cancels the request, resumes the
				// progress display with a cancelling message and sets the captured flag that this
				// method reads after the loop.
				return Task.Run(() =>
				{
					req.Cancel();

					App.Current.NavigationService.ResumeProgress();
					App.Current.NavigationService.SetProgressMessage(Resources.SharedResource.ButtonCancelling);
					hasBeenCanceled = true;
				});
			};

			// The same request object is sent again on each retry. The loop stops after a response
			// arrives or when HandleLockControlExceptionAndRetries returns false.
			do
			{
				try
				{
					doRetry = false;
					lockControlResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<ControlMedicineCabinetLockRequest, LockControlResponse>(req);
					// The response's own HasBeenCancelled overwrites the flag, so any value the
					// cancel handler set before this point is replaced by what the response
					// reports.
					hasBeenCanceled = lockControlResponse.HasBeenCancelled;
				}
				catch (Exception ex2)
				{
					doRetry = await HandleLockControlExceptionAndRetries(ex2, page, lockDevice);
				}
			}
			while (doRetry);

			if (lockControlResponse != null)
			{
				// Post-response dialogs run only when a response arrived; their return value is
				// not used.
				await FinishUpLockControlResponse(lockDevice, clientIds, op, lockControlResponse, page, skipCriticalFirmwareCheck,
					skipB3fotaApplyCheck, skipB3fotaSubseqTransfer);
			}
			return !hasBeenCanceled && lockControlResponse != null && lockControlResponse.LockEngineControlSuccessfull;
		}

		/// <summary>
		/// Do a client lock operation
		/// </summary>
		public static async Task<LockControlResponse> DoClientLockOperation(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientIds, LockControlRequestType op, AbstractRenritoPage page,
			bool skipCriticalFirmwareCheck = false, bool skipB3fotaApplyCheck = false, bool skipB3fotaSubseqTransfer = false)
		{
			// Unlike the other lock operations this returns the LockControlResponse itself, or
			// null when no attempt succeeded and the user declined a retry, so callers judge
			// success from the response.
			bool doRetry = false;
			bool hasBeenCancelled = false;
			LockControlResponse lockControlResponse = null;
			ControlClientLockRequest req = new ControlClientLockRequest
			{
				Token = await App.AppToken(),
				LockId = lockDevice.ObjectId,
				Type = op
			};
			req.ClientIds.AddRange(clientIds);

			//Make it possible to cancel operation
			App.Current.NavigationService.ProgressCanceled += () =>
			{
				return Task.Run(() =>
				{
					req.Cancel();

					App.Current.NavigationService.ResumeProgress();
					App.Current.NavigationService.SetProgressMessage(Resources.SharedResource.ButtonCancelling);
					hasBeenCancelled = true;
				});
			};

			do
			{
				try
				{
					doRetry = false;
					lockControlResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<ControlClientLockRequest, LockControlResponse>(req);
					hasBeenCancelled = lockControlResponse.HasBeenCancelled;

					// The B3FOTA byte count is logged right after the initial request.
					Logger.Info(DEBUG_TAG, $"Initial. B3FOTA stat; {lockControlResponse.B3fotaTransferNbrOfBytes.ToString()} bytes sent");
				}
				catch (Exception ex2)
				{
					// The exception is logged here before the retry dialog is shown.
					Logger.Info(DEBUG_TAG, $"Exception during ControlClientLockRequest, attempting retry. Ex: {ex2}");
					doRetry = await HandleLockControlExceptionAndRetries(ex2, page, lockDevice);
				}
			}
			while (doRetry);

			if (lockControlResponse != null)
			{
				await FinishUpLockControlResponse(lockDevice, clientIds, op, lockControlResponse, page, skipCriticalFirmwareCheck,
					skipB3fotaApplyCheck, skipB3fotaSubseqTransfer);
			}
			return lockControlResponse;
		}

		/// <summary>
		/// Does a location lock operation.
		/// </summary>
		/// <param name="lockDevice">Lock device.</param>
		/// <param name="clientIds">Client identifiers.</param>
		/// <param name="locationId">Location identifier.</param>
		/// <param name="op">Op.</param>
		public static async Task<bool> DoLocationLockOperation(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientIds, String locationId, LockControlRequestType op, AbstractRenritoPage page,
			bool skipCriticalFirmwareCheck = false, bool skipB3fotaApplyCheck = false, bool skipB3fotaSubseqTransfer = false)
		{
			// Returns true only when the operation was not cancelled, a response arrived and the
			// lock engine reported success.
			bool doRetry = false;
			bool hasBeenCanceled = false;
			LockControlResponse lockControlResponse = null;
			ControlLocationLockRequest req = new ControlLocationLockRequest
			{
				Token = await App.AppToken(),
				LocationId = locationId,
				LockId = lockDevice.ObjectId,
				Type = op
			};
			req.ClientIds.AddRange(clientIds);

			//Make it possible to cancel operation
			App.Current.NavigationService.ProgressCanceled += () =>
			{
				return Task.Run(() =>
				{
					req.Cancel();

					App.Current.NavigationService.ResumeProgress();
					App.Current.NavigationService.SetProgressMessage(Resources.SharedResource.ButtonCancelling);
					hasBeenCanceled = true;
				});
			};


			do
			{
				try
				{
					doRetry = false;
					lockControlResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<ControlLocationLockRequest, LockControlResponse>(req);
					hasBeenCanceled = lockControlResponse.HasBeenCancelled;
				}
				catch (Exception ex2)
				{
					doRetry = await HandleLockControlExceptionAndRetries(ex2, page, lockDevice);
				}
			}
			while (doRetry);

			bool lockOperationConsideredSuccessfull = true;
			if (lockControlResponse != null)
			{
				// Success is read from the response before FinishUpLockControlResponse shows its
				// dialogs.
				lockOperationConsideredSuccessfull = lockControlResponse.LockEngineControlSuccessfull;
				await FinishUpLockControlResponse(lockDevice, clientIds, op, lockControlResponse, page, skipCriticalFirmwareCheck,
					skipB3fotaApplyCheck, skipB3fotaSubseqTransfer);
			}
			return !hasBeenCanceled && lockControlResponse != null && lockOperationConsideredSuccessfull;
		}

		/// <summary>
		/// Do a B3 FOTA 'apply firmware' operation.
		/// </summary>
		public static async Task DoB3FotaApplyFirmware(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientIds, AbstractRenritoPage page)
		{
			// Progress is shown before the first attempt and hidden after the loop, so it stays
			// visible across retry dialogs. The loop ends once a response arrives or a retry is
			// declined.
			await SharedUI.SharedAppUI.Current.NavigationService.ShowProgress(String.Empty, false, true);
			bool doRetry = false;
			B3FotaResponse applyB3FotaFirmwareResponse = null;
			do
			{
				try
				{
					doRetry = false;
					// A new request with a fresh token is built on every attempt, whereas the
					// lock-control methods send one request object again.
					LockB3fotaApplyRequest applyB3FotaFirmwareRequest = new LockB3fotaApplyRequest
					{
						Token = await App.AppToken(),
						ClientIds = clientIds,
						LockId = lockDevice.ObjectId,
					};
					applyB3FotaFirmwareResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<LockB3fotaApplyRequest, B3FotaResponse>(applyB3FotaFirmwareRequest);
				}
				catch (Exception ex2)
				{
					doRetry = await HandleLockControlExceptionAndRetries(ex2, page, lockDevice);
				}
			}
			while (applyB3FotaFirmwareResponse == null && doRetry != false);

			await SharedUI.SharedAppUI.Current.NavigationService.HideProgress();
			// A null response compares as null, not false, so no success alert follows a declined
			// retry; an alert needs a response whose HasBeenCancelled is false.
			if (applyB3FotaFirmwareResponse?.HasBeenCancelled == false)
			{
				await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(page, Resources.SharedResource.TextB3FotaFirmwareAppliedSuccessfullyMessage,
				Resources.SharedResource.TextB3FotaFirmwareAppliedSuccessfullyHeader, Resources.SharedResource.ButtonOk);
			}

		}

		/// <summary>
		/// Does the lock battery depassivation procedure.
		/// </summary>
		/// <returns>The lock battery depassivation.</returns>
		/// <param name="lockDevice">Lock device.</param>
		/// <param name="clientIds">Client identifiers.</param>
		/// <param name="lockControlType">Op.</param>
		/// <param name="locationId">Location identifier.</param>
		public static async Task DoLockBatteryDepassivation(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientIds, LockControlRequestType lockControlType, AbstractRenritoPage page, String locationId = "")
		{
			// Repeats the depassivation request while a failure is retried, or while the lock asks
			// for more and the user agrees. The progress view opened before the loop stays up
			// until all rounds end.
			bool doRetry = false;
			bool continueDepassivation = false;

			LockDepassivationControlRequest lockDepassivationControlRequest = new LockDepassivationControlRequest();

			lockDepassivationControlRequest.OnDepassivationProgress += (object sender, DepassivationProgressEventArgs e) =>
			{
				// Each progress event rewrites the progress text with the round count, maximum
				// count and current battery value supplied by the request.
				string msg = string.Format(Resources.SharedResource.TextExercisingBattery, Environment.NewLine, e.Count, e.MaxCount, e.CurrentBatteryValue);
				App.Current.NavigationService.SetProgressMessage(msg, true);
			};
			App.Current.NavigationService.ProgressCanceled += () =>
			{
				return Task.Run(() =>
				{
					// Cancelling here sets no flag; it only reaches the request and the progress
					// text.
					lockDepassivationControlRequest.Cancel();
					App.Current.NavigationService.ResumeProgress();
					App.Current.NavigationService.SetProgressMessage(Resources.SharedResource.ButtonCancelling);
				});
			};

			await SharedUI.SharedAppUI.Current.NavigationService.ShowProgress(String.Empty, true, true);
			do
			{
				doRetry = false;
				continueDepassivation = false;
				try
				{
					// A non-blank locationId marks the request as a location holder; otherwise
					// these two properties are not set here.
					if (!String.IsNullOrWhiteSpace(locationId))
					{
						lockDepassivationControlRequest.TypeOfObjectHolder = RenritoObjectHolderType.LOCATION;
						lockDepassivationControlRequest.ObjectHolderId = locationId;
					}
					lockDepassivationControlRequest.ClientIds.AddRange(clientIds);
					lockDepassivationControlRequest.LockId = lockDevice.ObjectId;
					// The token is fetched again for each round.
					lockDepassivationControlRequest.Token = await App.AppToken();
					lockDepassivationControlRequest.Type = lockControlType;

					var depassivationResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<LockDepassivationControlRequest, LockControlResponse>(lockDepassivationControlRequest);
					// When the lock asks for more depassivation and the user agrees, continue
					// jumps to the while condition, which holds through continueDepassivation, so
					// another round starts without a battery alert.
					if (depassivationResponse.AskForDepassivation)
					{
						continueDepassivation = await App.Current.NavigationService.AskQuestion(page, Resources.SharedResource.TextContinueDepassivationHeader, Resources.SharedResource.TextContinueDepassivationQuestion, Resources.SharedResource.TextYes, Resources.SharedResource.TextNo);
						if (continueDepassivation)
						{
							continue;
						}
					}

					// Otherwise the final battery status selects one alert; a status other than
					// ACUTE, CRITICAL or NORMAL shows none.
					if (depassivationResponse.BatteryStatus == BatteryStatus.ACUTE)
					{
						await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(page, Resources.SharedResource.TextAppInfoBatteryAcute);
					}
					else if (depassivationResponse.BatteryStatus == BatteryStatus.CRITICAL)
					{
						await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(page, Resources.SharedResource.TextAppInfoBatteryCritical);
					}
					else if (depassivationResponse.BatteryStatus == BatteryStatus.NORMAL)
					{
						await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(page, Resources.SharedResource.TextAppInfoBatteryNormal);
					}


				}
				catch (Exception ex2)
				{
					// A declined retry leaves both loop flags false and ends the loop.
					doRetry = await HandleLockControlExceptionAndRetries(ex2, page, lockDevice);
				}
			}
			while (doRetry || continueDepassivation);
			await SharedUI.SharedAppUI.Current.NavigationService.HideProgress();

		}

		/// <summary>
		/// Runs a reference drive with retry handling and, when it succeeds, a status popup.
		/// clientId may be null, in which case no client ids are added.
		/// </summary>
		public static async Task DoReferenceDriveOperation(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientId, AbstractRenritoPage page)
		{
			bool doRetry = false;
			bool hasBeenCanceled = false;
			LockReferenceDriveResponse lockReferenceDriveResponse = null;
			LockReferenceDriveRequest lockReferenceDriveRequest = new LockReferenceDriveRequest
			{
				Token = await App.AppToken(),
				LockId = lockDevice.ObjectId
			};

			if (clientId != null)
			{
				//This will temporarily set the client id to be used for operations for clients
				lockReferenceDriveRequest.ClientIds.AddRange(clientId);
			}

			App.Current.NavigationService.ProgressCanceled += () =>
			{
				return Task.Run(() =>
				{
					lockReferenceDriveRequest.Cancel();

					App.Current.NavigationService.ResumeProgress();
					App.Current.NavigationService.SetProgressMessage(Resources.SharedResource.ButtonCancelling);
					hasBeenCanceled = true;
				});
			};

			//Show progress with page as parent. Disable back.
			await SharedUI.SharedAppUI.Current.NavigationService.ShowProgress(Resources.SharedResource.TextReferenceDriveProgress, true, false);
			do
			{
				try
				{
					doRetry = false;
					lockReferenceDriveResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<LockReferenceDriveRequest, LockReferenceDriveResponse>(lockReferenceDriveRequest);
					hasBeenCanceled = lockReferenceDriveResponse.HasBeenCancelled;
				}
				catch (Exception ex2)
				{
					Logger.Error(DEBUG_TAG, $"Unhandled Exception when runing lock calibration. Exception: {ex2}", ex2);
					// LOCK_CALIBRATION_MANUAL ends the loop with an error alert that appends the
					// manual calibration text to the resolved message; other errors go through the
					// shared retry handling.
					if (ex2 is SharedCoreException scex && scex.GetEnumErrorCode() == SharedCoreErrorCode.LOCK_CALIBRATION_MANUAL)
					{
						doRetry = false;
						await SharedUI.SharedAppUI.Current.NavigationService.ShowErrorAlert(page, scex.ResolveErrorMessage() + Environment.NewLine + Resources.SharedResource.TextLockCalibrationManualNeeded);
					}
					else
					{
						doRetry = await HandleLockControlExceptionAndRetries(ex2, page, lockDevice);
					}
				}
			}
			while (doRetry);
			// Progress is hidden before the success popup is pushed.
			await SharedUI.SharedAppUI.Current.NavigationService.HideProgress();

			//If device is in sleep status popup not necessary, also if no response
			if (!hasBeenCanceled && lockReferenceDriveResponse != null && !SharedUI.SharedAppUI.Current.IsSleeping)
			{
				// A cancel also suppresses this popup, in addition to the cases named above.
				ShowStatusPopupPage statusPopup = new ShowStatusPopupPage(Resources.SharedResource.TextReferenceDriveSuccess, 3000);
				await SharedUI.SharedAppUI.Current.NavigationService.PushPopupAsync(statusPopup, true);
			}
		}

		/// <summary>
		/// Requests a factory reset
		/// </summary>
		/// <param name="lockDevice">Lock device.</param>
		/// <param name="page">Page.</param>
		public static async Task<bool> DoFactoryResetOperation(DalviDex.AssistedLiving.DigitalKey.Model.Lock lockDevice, List<String> clientId, AbstractRenritoPage page)
		{
			// Returns true when a response arrived and it was not cancelled. Unlike the
			// lock-control methods it shows no progress view of its own and runs no post-response
			// dialogs.
			bool doRetry = false;
			bool hasBeenCanceled = false;
            LockFactoryResetResponse lockFactoryResetResponse = null;
			// The caller's list is assigned directly as ClientIds rather than added into the
			// request's list.
			LockFactoryResetRequest lockFactoryResetRequest = new LockFactoryResetRequest
			{
				Token = await App.AppToken(),
				LockId = lockDevice.ObjectId,
				ClientIds = clientId
			};

			App.Current.NavigationService.ProgressCanceled += () =>
			{
				return Task.Run(() =>
				{
					lockFactoryResetRequest.Cancel();

					App.Current.NavigationService.ResumeProgress();
					App.Current.NavigationService.SetProgressMessage(Resources.SharedResource.ButtonCancelling);
					hasBeenCanceled = true;
				});
			};

			do
			{
				try
				{
					doRetry = false;
                    lockFactoryResetResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<LockFactoryResetRequest, LockFactoryResetResponse>(lockFactoryResetRequest);
					hasBeenCanceled = lockFactoryResetResponse.HasBeenCancelled;
				}
				catch (Exception ex2)
				{
					doRetry = await HandleLockControlExceptionAndRetries(ex2, page, lockDevice);
				}
			}
			while (doRetry);

			return !hasBeenCanceled && lockFactoryResetResponse != null;
		}


		/// <summary>
		/// Checks the and show discharged battery popup.
		/// </summary>
		/// <returns>The and show discharged battery popup.</returns>
		/// <param name="renritoObjectHolders">Renrito object holders.</param>
		public static async Task CheckAndShowDischargedBatteryPopup(List<RenritoObjectHolder> renritoObjectHolders)
		{
			// Locks from all holders are fetched one holder at a time and merged before a single
			// check, so the popups cover all holders together. LockHelpers receives
			// ShowDischargedBatteryPopup as the callback that displays the result.
			LockCollection locks = new LockCollection();
			foreach (RenritoObjectHolder holder in renritoObjectHolders)
			{
				locks.AddRange(await holder.GetLocksForObjectHolder(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model));
			}

			//Check and show a popup if there are critical or discharged locks for specified holders
			await LockHelpers.CheckForCriticalAndDischargedBatteryStatus(locks, AbstractDalviDexSharedUI.Core.Settings, AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, ShowDischargedBatteryPopup);
		}

		/// <summary>
		/// Shows up to two popups in turn: the discharged warning first, then the critical
		/// countdown warning.
		/// </summary>
		private static async Task ShowDischargedBatteryPopup(bool hasDischagerdLocks, bool hasCriticalLocks, TimeSpan criticalTimeLeft)
		{
			string popupMessage = "";

			if (hasDischagerdLocks)
			{
				ShowMessagePopupPage dischangedLocksWarningPopup = new ShowMessagePopupPage(Resources.SharedResource.TextLockDischargedHeader, Resources.SharedResource.TextLockDischargedMessage,
Resources.SharedResource.ButtonClose, SharedControls.LoadImageSource(Appearance.DalviDexSharedImages.LockBatteryUnusable))
				{ AutomationId = AutomationIds.DalviDexShared.DischargedBatteryLocksWarningPopup };
				await SharedUI.SharedAppUI.Current.NavigationService.PushPopupAsync(dischangedLocksWarningPopup, true);
				// Waiting on the popup's wait handle from a thread-pool thread keeps the UI thread
				// free while this method waits for the popup to be closed, so the critical popup
				// cannot open on top of it.
				await Task.Run(() => dischangedLocksWarningPopup.WaitForPageToPop.WaitOne());
			}

			if (hasCriticalLocks)
			{
				string popupHeader = string.Empty;
				popupMessage = string.Empty;

				// Same truncation as the lock-control battery warning: 2.9 days shows 2 days,
				// while 0.5 days falls to the hours text with 12.
				if ((int)criticalTimeLeft.TotalDays > 0)
				{
					popupHeader = string.Format(Resources.SharedResource.TextLockDischargedWarningHeaderDays, (int)criticalTimeLeft.TotalDays);
					popupMessage = string.Format(Resources.SharedResource.TextLockDischargedWarningMessageDays, (int)criticalTimeLeft.TotalDays);
				}
				else
				{
					popupHeader = string.Format(Resources.SharedResource.TextLockDischargedWarningHeaderHours, (int)criticalTimeLeft.TotalHours);
					popupMessage = string.Format(Resources.SharedResource.TextLockDischargedWarningMessageHours, (int)criticalTimeLeft.TotalHours);
				}

				var criticalLocksWarningPopup = new ShowMessagePopupPage(popupHeader, popupMessage, Resources.SharedResource.ButtonClose, SharedControls.LoadImageSource(Appearance.DalviDexSharedImages.LockBatteryWarnings))
				{ AutomationId = AutomationIds.DalviDexShared.CriticalBatteryLocksWarningPopup };
				await SharedUI.SharedAppUI.Current.NavigationService.PushPopupAsync(criticalLocksWarningPopup, true);
				// Waited on the same way, so the method completes only after this popup is closed
				// too.
				await Task.Run(() => criticalLocksWarningPopup.WaitForPageToPop.WaitOne());
			}
		}

	}
}
