using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using SharedCore;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Sessions;
using SharedCore.Sessions.Transports;
using SharedCore.Settings.Model;
using SharedCore.Time;
using SharedResources.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Essentials;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
  /// <summary>
  /// Abstract class that holds all session management behaviour to use with create session requests.
  /// </summary>
  public abstract class AbstractLockSessionRequest<R> : AbstractLoggedInRequest<R, IDigitalKeySupportedCore> where R : AbstractLockSessionResponse, new()
  {
    private readonly string DEBUG_TAG = "AbstractLockSessionRequest";

    /// <summary>
    /// Lock ids (where the usage and timestamp of the lock are reported to)
    /// </summary>
    public List<string> ClientIds { get; set; } = new List<string>();

    /// <summary>
    /// The lock that we should try to open.
    /// </summary>
    public string LockId { get; set; } = string.Empty;

    /// <summary>
    /// The owner of the lock (if it is on device, then it means the room, if it is phirologging for staff, it is the staff).
    /// </summary>
    public string ObjectHolderId { get; set; } = string.Empty;

    /// <summary>
    /// The type of object holder entity (if it is on device, then it means the room, if it is phirologging for staff, it is Staff).
    /// </summary>
    public RenritoObjectHolderType TypeOfObjectHolder { get; set; }

    /// <summary>
    /// Tyra lock transport that should be used (set if user explicitely selects which transport to use)
    /// </summary>
    internal LockTransportType LockTransport { get; set; } = LockTransportType.Unknown;

    /// <summary>
    /// When true, VerifyPreconditions skips the application screen lock check.
    /// </summary>
    internal bool IgnoreScreenLock { get; set; }

    /// <summary>
    /// True if this request allows running another session after this one (no disconnect)
    /// </summary>
    internal bool WaitForDisconnect { get; set; }

    /// <summary>
    /// The current session (set during session).
    /// </summary>
    private AbstractSession CurrentSession;

    /// <summary>
    /// Called when the request is connecting
    /// </summary>
    public event Action IsConnecting;

    /// <summary>
    /// Will be triggered when the session connection has been connected.
    /// </summary>
    public event Action<ConnectionResult> ConnectionComplete;

    /// <summary>
    /// Construction!
    /// </summary>
    protected AbstractLockSessionRequest() { }

    /// <summary>
    /// Returns one element that is still null, not an empty array; callers get a length of one.
    /// </summary>
    public override RequestDependency[] GetRequestDependencies()
    {
      return new RequestDependency[1];
    }

    /// <summary>
    /// Process the request
    /// </summary>
    protected override async Task<R> ProcessRequest()
    {
      Logger.Debug(DEBUG_TAG, "Lock session requested, marking Core as busy (no timer ticks)");

      Model.Lock lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);

      if (lockObject == null)
      {
        throw new SharedCoreException(SharedCoreErrorCode.ObjectNotFound, "Missing required objects");
      }

      // A lock that is not Tyra is refused when the SystemLockProtocols setting is zero, meaning
      // no other protocol is enabled on this device.
      if (lockObject.Protocol != LockProtocolType.Tyra && Core.Settings.GetCoreSetting<SystemLockProtocols>(AssistedLivingSettingTypes.SystemLockProtocolType) == 0)
      {
        throw new DigitalKeyException(DigitalKeyErrorCode.DeviceDontSupportLockProtocol);
      }

      // Select a transport to use
      LockTransportType transport = LockTransport == LockTransportType.Unknown ? LockHelpers.ExtractDefaultLockTransport(lockObject, Core.NativeImplementations) : LockTransport;

      if (!LockHelpers.IsCompatibleWithLockTransport(lockObject, transport))
      {
        throw new DigitalKeyException(DigitalKeyErrorCode.IncompatibleLockTransport);
      }

      AbstractSessionTransport sessionTransport;

      switch (transport)
      {
        case LockTransportType.Classic:
          {
            // Extract the Bluetooth address

            string deviceAddress = string.Empty;

            // The secondary address is preferred for the classic link; the main DeviceAddress is
            // used only when no secondary one is stored.
            if (!string.IsNullOrEmpty(lockObject.SecondaryDeviceAddress))
            {
              deviceAddress = lockObject.SecondaryDeviceAddress;
            }
            else
            {
              // No secondary Bluetooth address found -- lets use the main one then
              deviceAddress = lockObject.DeviceAddress;
            }

            // Verify that we have an address
            if (string.IsNullOrEmpty(deviceAddress) && !BluetoothHelpers.IsBluetoothAddress(deviceAddress))
            {
              throw new SharedCoreException(SharedCoreErrorCode.FieldValidationMissing);
            }

            // Select RFCOMM!
            sessionTransport = Core.DigitalKeyManager.SessionTransportFactory.GetRfcommClientTransport(BluetoothUuids.RFCOMM_SPP_SERVICE, deviceAddress, false, WaitForDisconnect);
          }
          break;
        case LockTransportType.BLE:
          {
            // Extract the Bluetooth address
            string discoveredIdentifier = lockObject.DiscoveredIdentifier;

            // Extract the serial number
            string serialNumber = lockObject.SerialNumber;

            // We always need a serial number when using BLE
            if (string.IsNullOrEmpty(serialNumber) && !BluetoothHelpers.IsSerialNumber(serialNumber))
            {
              throw new DigitalKeyException(DigitalKeyErrorCode.SuppliedSerialNumberIncorrect);
            }

            // Select BLE!
            sessionTransport = Core.DigitalKeyManager.SessionTransportFactory.GetBleCentralTransport("0877ABA4-806F-4067-98D5-07419D2CF010", "E4B264D7-4E56-424F-8B5C-D4089EA216EF", serialNumber, lockObject.DeviceAddress, discoveredIdentifier);

            // The discovery handler is attached only when no identifier is stored yet; once
            // DiscoveredIdentifier saves one, later sessions for this lock skip the hook.
            if (sessionTransport is AbstractSessionDiscoverableIdentifierTransport discoverableTransport && discoveredIdentifier == null)
            {
              Logger.Debug(DEBUG_TAG, "No known discovered identifier for lock -- hook-up and try to identify it!");

              discoverableTransport.OnIdentifierHasBeenDiscovered += new_IdentifierHasBeenDiscovered;
            }
          }
          break;
        default:
          throw new DigitalKeyException(DigitalKeyErrorCode.IncompatibleLockTransport);
      }

      await ProcessRequest(sessionTransport, lockObject);

      R response = await CreateResponse();

      // The battery deadline is read again after the session, as the session may have changed the
      // lock's battery state; TimeSpan.MaxValue means no deadline, so no warning is shown.
      if (Core.Settings.GetCoreSetting<bool>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunication))
      {
        TimeSpan timeLeftUntilBlocked = await LockHelpers.TimeLeftUntilBlockedLockOperation(lockObject, Core.Settings, Core.DigitalKeyManager.Model);

        if (timeLeftUntilBlocked < TimeSpan.MaxValue)
        {
          response.TimeUntilLockOperationAreBlocked = timeLeftUntilBlocked;
          response.ShowLockOperationBlockingWarning = true;
        }
      }

      return response;
    }

    /// <summary>
    /// Async void, so an exception thrown while storing the identifier cannot reach ProcessRequest
    /// and is not caught there.
    /// </summary>
    private async void new_IdentifierHasBeenDiscovered(object sender, string identifier)
    {
      await DiscoveredIdentifier(identifier);
    }

    internal virtual async Task<bool> RunSession(AbstractSession session)
    {
      Logger.Debug(DEBUG_TAG, $"Run session {session}");

      if (session == null)
      {
        throw new SharedCoreException(SharedCoreErrorCode.ObjectNotFound, "Invalid session!");
      }

      // A request cancelled before its session starts returns false without hooking any events or
      // setting CurrentSession.
      if (HasBeenCancelled)
      {
        Logger.Debug(DEBUG_TAG, "Ignore session -- we've cancelled this one!");

        return false;
      }

      // Events are hooked on the session passed in and never unhooked here, so a session object
      // should be run through only one request.
      session.OnSettingUp += () =>
      {
        IsConnecting?.Invoke();
      };

      session.OnSetupComplete += new System.Action<ConnectionResult>((ConnectionResult connectionResult) =>
      {
        ConnectionComplete?.Invoke(connectionResult);
      });

      session.OnSessionStatusUpdate += new_SessionProgressChanged;
      session.OnLockReportCreated += Session_OnLockReportCreated;

      CurrentSession = session;

      Exception potentialError = null;

      try
      {
        Logger.Debug(DEBUG_TAG, "Running session!");

        await session.Run();
      }
      catch (Exception ex)
      {
        Logger.Debug(DEBUG_TAG, $"Session failed: {ex.Message}");

        // The failure report is written before rethrowing, so every failed run leaves a lock event
        // to sync even though the caller only sees the exception.
        CreateSessionFailedReport(ex);

        potentialError = ex;
      }

      // We need to reset the time for internal report sync when service connects again
      Core.DigitalKeyManager.BackgroundSyncReportsTime = DateTime.MinValue.ToUniversalTime();

      Logger.Debug(DEBUG_TAG, $"Running session completed!");

      CurrentSession = null;

      // The error is rethrown only after CurrentSession is cleared, so a failed session never
      // leaves IsCancellable or Cancel pointing at a session that is no longer running.
      if (potentialError != null)
      {
        throw potentialError;
      }

      return true;
    }

    /// <summary>
    /// Each report is stamped with this request's LockId, and only for a Location holder also with
    /// ObjectHolderId as LocationId; for other holder types LocationId stays as the session set it.
    /// </summary>
    private void Session_OnLockReportCreated(object sender, LockReportCreatedEventArgs e)
    {
      LockReport report = e.Report;
      report.LockId = LockId;

      if (TypeOfObjectHolder == RenritoObjectHolderType.Location)
      {
        // LocationId -> ObjectHolderId
        report.LocationId = ObjectHolderId;
      }

      CreateLockReportRequest createLockReportRequest = new CreateLockReportRequest(report, ClientIds.ToArray())
      {
        Token = Token,
        ImmediateSync = false
      };

      createLockReportRequest.SetExecutingCore(Core);
      // The report request is started without being awaited and with ImmediateSync false, so
      // saving a report never delays the running session.
      createLockReportRequest.Process().ForgetOrThrow(nameof(Session_OnLockReportCreated));
    }

    internal abstract Task ProcessRequest(AbstractSessionTransport transport, Model.Lock lockObject);

    internal abstract void CreateSessionFailedReport(Exception exception);

    /// <summary>
    /// The lock is read again by LockId instead of reusing the earlier object, so the identifier is
    /// stored on the current record; if the lock is gone, nothing is stored.
    /// </summary>
    internal async Task DiscoveredIdentifier(string identifier)
    {
      Logger.Debug(DEBUG_TAG, "Discovered identifier for lock! Great stuff -- save it for later/next usage!");

      Model.Lock lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);

      if (lockObject != null)
      {
        Logger.Debug(DEBUG_TAG, $"Storing discovered identifier: {identifier} for lock with id: {LockId}");

        // Store it for next usage
        lockObject.DiscoveredIdentifier = identifier;
        await Core.DigitalKeyManager.Model.StoreLock(lockObject);
      }
    }

    protected virtual Task<R> CreateResponse()
    {
      return Task.FromResult(new R());
    }

    public override bool IsCancellable()
    {
      // With no session running, the request counts as cancellable; during a session the session
      // decides.
      return CurrentSession == null || CurrentSession.IsCancellable();
    }

    public override bool Cancel()
    {
      // Only when the base cancel succeeds is the status changed and the running session told to
      // cancel; otherwise the session keeps going.
      if (base.Cancel())
      {
        UpdateStatus(SharedResource.TextAborting);

        Logger.Debug(DEBUG_TAG, $"Cancel Session", "Cancel");

        CurrentSession?.Cancel();

        return true;
      }

      return false;
    }

    /// <summary>
    /// Should verify the precondition of the lock session request to ensure it is valid to proceed before issuing the lock session request
    /// </summary>
    /// <exception cref="AssistedLivingException">Thrown if the screen lock should be active and is not ignored</exception>
    protected override async Task VerifyPreconditions()
    {
      await base.VerifyPreconditions();

      // When the application lock should be active, the screen lock is switched on before
      // throwing, so the user is sent to unlock rather than just seeing an error.
      if (Core.ShouldApplicationLockBeActive() && !IgnoreScreenLock)
      {
        await Core.ActivateScreenLockInternal();

        throw new AssistedLivingException(AssistedLivingErrorCode.UnlockTheUserInterfaceFirst);
      }

      if (Core.Settings.GetCoreSetting<bool>(AssistedLivingSettingTypes.RequireAutomaticTimeAndTimeZone))
      {
        await TimeManager.ValidateDeviceTime<ServerConnection>(Core.ConnectionStatus);
      }

      // Lock schedule in the shared schedule management
      if (Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules != null)
      {
        LockAccessScheduleState state = await Core.DigitalKeyManager.CurrentWorkspace.EvaluateLockAccessSchedule(Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules);

        if (state == LockAccessScheduleState.DeniedAccordningToSchedule)
        {
          throw new DigitalKeyException(DigitalKeyErrorCode.MissingAccessByLockAccessSchedule);
        }

        if (state == LockAccessScheduleState.DeniedUnableToVerifyTime)
        {
          throw new DigitalKeyException(DigitalKeyErrorCode.MissingAccessByLockAccessScheduleTimeValidationFailed);
        }
      }

      // Check for critical battery - and that only if lock management settings require it
      if (Core.Settings.GetCoreSetting<bool>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunication))
      {
        Model.Lock lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);

        TimeSpan timeLeftUntilBlocked = await LockHelpers.TimeLeftUntilBlockedLockOperation(lockObject, Core.Settings, Core.DigitalKeyManager.Model);

        // Only an exact zero blocks the request; any time left, including MaxValue, lets it
        // proceed and is reported later as a warning in ProcessRequest.
        if (timeLeftUntilBlocked == TimeSpan.Zero)
        {
          throw new DigitalKeyException(DigitalKeyErrorCode.LockBatteryCriticalForTooLong);
        }
      }

      // Bluetooth being on is checked before the permission request, so a disabled adapter fails
      // with BluetoothError without showing a permission prompt.
      if (!Core.NativeImplementations.IsBluetoothEnabled())
      {
        throw new SharedCoreException(SharedCoreErrorCode.BluetoothError);
      }

      // Check BLE permission
      await DevicePermissions.CheckAndRequestBluetoothPermissionAsync(false);
    }

    private void new_SessionProgressChanged(object sender, CoreStatusUpdateEventArgs statusEventArgs)
    {
      UpdateStatus(statusEventArgs.Message, statusEventArgs.CancelSupported, statusEventArgs.Progress);
    }
  }
}
