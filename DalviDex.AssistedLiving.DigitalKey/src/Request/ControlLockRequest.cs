/*
 * Runs a lock-control operation (lock, unlock, arrive, depart) against one lock, choosing a
 * session by the lock's protocol and turning the outcome into a LockControlResponse.
 * CreateLockSession builds a Harald, Tyra or August session, maps Type to that protocol's control
 * type, and subscribes handlers that copy lock-engine success and extracted lock data into two
 * private fields. CreateResponse later reads those fields to set the success flag, the
 * depassivation hint, the critical-firmware flag and the battery status, so it only sees data that
 * session events stored before it runs. VerifyPreconditions adds a group check for medicine
 * cabinets, and CreateSessionFailedReport queues a communication-failure report when session
 * creation fails.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using SharedCore;
    using SharedCore.Exceptions;
    using SharedCore.Helpers;
    using SharedCore.Logging;
    using SharedCore.Request;
    using SharedCore.Server;
    using SharedCore.Sessions.Transports;
    using SharedCore.Settings;
    using SharedCore.Time;
    using DalviDex.AssistedLiving.DigitalKey.Exceptions;
    using DalviDex.AssistedLiving.DigitalKey.Helpers;
    using DalviDex.AssistedLiving.DigitalKey.Model;
    using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
    using DalviDex.AssistedLiving.DigitalKey.ResourcePermissions;
    using DalviDex.AssistedLiving.DigitalKey.Response;
    using DalviDex.AssistedLiving.DigitalKey.Server;
    using DalviDex.AssistedLiving.DigitalKey.Sessions;
    using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
    using DalviDex.AssistedLiving.DigitalKey.Settings;
    using DalviDex.AssistedLiving.Model;
    using DalviDex.AssistedLiving.Response;

    /// <summary>
    /// Base request for control locks
    /// </summary>
    public abstract class ControlLockRequest : AbstractLockSingleSessionRequest<LockControlResponse>
    {
        /// <summary>
        /// Tag passed to every Logger call in this class.
        /// </summary>
        private const string DEBUG_TAG = "ControlLockRequest";

        /// <summary>
        /// True if lock-engine supposedly succeded in opening/closing the lock. This can be distrusted,
        /// if no session was used to communicate the lock-engines operation back to server.
        /// I.e., if lock was in travelers lounge, during a TravelApp session, then the
        /// lock-engine was able to open/close atleast, and this should be considered real.
        /// But if e.g. in patients medicine cabinet then there is no immediate guarantee
        /// that the lock was opened/closed. In such case, this value cannot be trusted.
        /// </summary>
        private bool lockControlSuccessful = true;

        /// <summary>
        /// Last lock data raised by a Harald or Tyra session; no handler is attached for August, so
        /// it stays null there, and it also stays null if the event never fires. CreateResponse and
        /// IsCriticalFirmwareUpgradeAvailable read null as no data.
        /// </summary>
        private LockInformationEventArgs lockInformationEventArgs;

        /// <summary>
        /// Type of lock operation
        /// </summary>
        public LockControlRequestType Type { get; set; }

        /// <summary>
        /// Create the lock-session based on the protocol of the lock
        /// </summary>
        /// <returns>AbstractSession.</returns>
        internal override async Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Lock lockObject)
        {
            Logger.Info(DEBUG_TAG, $"Creating lock session of type {TypeOfObjectHolder} for {lockObject.Protocol} with operation {Type}");

            // An unknown protocol throws SharedCoreException with ArgumentInvalid. An operation
            // the protocol does not support throws DigitalKeyException with
            // DigitalKeyRequestInvalid instead.
            AbstractSession session = null;
            switch (lockObject.Protocol)
            {
                case LockProtocolType.Harald:
                    HaraldLockControlType haraldControlType;
                    // Harald accepts all four operations, and Depart maps to the protocol's Leave
                    // value.
                    switch (Type)
                    {
                        case LockControlRequestType.Lock:
                            haraldControlType = HaraldLockControlType.Lock;
                            break;

                        case LockControlRequestType.Unlock:
                            haraldControlType = HaraldLockControlType.Unlock;
                            break;

                        case LockControlRequestType.Arrive:
                            haraldControlType = HaraldLockControlType.Arrive;
                            break;

                        case LockControlRequestType.Depart:
                            haraldControlType = HaraldLockControlType.Leave;
                            break;

                        default:
                            throw new DigitalKeyException(
                                DigitalKeyErrorCode.DigitalKeyRequestInvalid,
                                $"Unsupported Harals lock control type; {Type}");
                    }

                    // Of the three sessions, only the Harald one receives the client ids, the
                    // object holder, the server and the connection status.
                    var haraldSession = new HaraldLockControlSession(
                            transport,
                            this.ClientIds,
                            lockObject.ObjectId,
                            this.ObjectHolderId,
                            this.TypeOfObjectHolder,
                            haraldControlType,
                            this.Core.AssistedLivingManager.Authorization,
                            this.Core.Settings,
                            this.Core.Analytics,
                            this.Core.DigitalKeyManager.Model,
                            this.Core.DigitalKeyManager.Server,
                            this.Core.ConnectionStatus,
                            this.Core.NativeImplementations);

                    // Users with the Locksmith permission in the current organization get a forced
                    // keyfile download. The check is awaited, so it finishes before the session is
                    // returned.
                    haraldSession.ForceKeyfileDownload = await this.Core.DigitalKeyManager.Permissions.HasPermission(DigitalKeyPermissionType.Locksmith, this.Core.AssistedLivingManager.Authorization.CurrentUserId, this.Core.AssistedLivingManager.Authorization.CurrentOrganizationId);
                    // Harald reports only lock data, not lock-engine success, so
                    // lockControlSuccessful keeps its default of true for this protocol.
                    haraldSession.LockInformationExtracted += (sender, e) => this.ExtractedLockData(e);
                    session = haraldSession;
                    break;

                case LockProtocolType.Tyra:
                    TyraLockControlType tyraControlType;
                    // Each supported operation overwrites this value with its own transfer-seconds
                    // setting, and any other operation throws. A Lock request, for example, uses
                    // whatever B3fotaInitialLockTransferSeconds holds.
                    var extendedExecutionSeconds = 5;
                    switch (Type)
                    {
                        case LockControlRequestType.Lock:
                            tyraControlType = TyraLockControlType.Lock;
                            extendedExecutionSeconds = this.Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaInitialLockTransferSeconds);
                            break;

                        case LockControlRequestType.Unlock:
                            tyraControlType = TyraLockControlType.Unlock;
                            extendedExecutionSeconds = this.Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaInitialUnlockTransferSeconds);
                            break;

                        case LockControlRequestType.Arrive:
                            tyraControlType = TyraLockControlType.Arrive;
                            extendedExecutionSeconds = this.Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaInitialArriveTransferSeconds);
                            break;

                        case LockControlRequestType.Depart:
                            tyraControlType = TyraLockControlType.Leave;
                            extendedExecutionSeconds = this.Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaInitialLeaveTransferSeconds);
                            break;

                        default:
                            throw new DigitalKeyException(
                                DigitalKeyErrorCode.DigitalKeyRequestInvalid,
                                $"Unsupported Tyra lock control type; {Type}");
                    }

                    var tyraSession = new TyraLockControlSession(
                            transport,
                            lockObject.ObjectId,
                            tyraControlType,
                            this.Core.AssistedLivingManager.Authorization,
                            this.Core.Settings,
                            this.Core.Analytics,
                            this.Core.DigitalKeyManager.Model,
                            this.Core.NativeImplementations);

                    // Tyra is the only protocol here whose communicator reports whether the lock
                    // engine succeeded. LockControlled copies that flag into the field
                    // CreateResponse returns.
                    tyraSession.Communicator.OnLockControlled += (sender, e) => this.LockControlled(e);
                    tyraSession.OnLockInformationExtracted += (sender, e) => this.ExtractedLockData(e);
                    tyraSession.ExtendedExecutionSeconds = extendedExecutionSeconds;
                    session = tyraSession;
                    break;

                case LockProtocolType.August:
                    AugustLockControlType augustControlType;
                    // August supports only Lock and Unlock, so Arrive and Depart throw here.
                    switch (Type)
                    {
                        case LockControlRequestType.Lock:
                            augustControlType = AugustLockControlType.Lock;
                            break;

                        case LockControlRequestType.Unlock:
                            augustControlType = AugustLockControlType.Unlock;
                            break;

                        default:
                            throw new DigitalKeyException(
                                DigitalKeyErrorCode.DigitalKeyRequestInvalid,
                                $"Unsupported August lock control type; {Type}");
                    }

                    // The August session gets no transport and no event subscriptions. Its
                    // responses therefore always carry the default success flag and no lock data.
                    session = new AugustLockControlSession(
                            lockObject.ObjectId,
                            this.ObjectHolderId,
                            this.TypeOfObjectHolder,
                            augustControlType,
                            this.Core.Settings,
                            this.Core.Analytics,
                            this.Core.DigitalKeyManager.Model,
                            this.Core.NativeImplementations);
                    break;

                default:
                    throw new SharedCoreException(
                        SharedCoreErrorCode.ArgumentInvalid,
                        "Unsupported Lock protocol: " + lockObject.Protocol.ToString());
            }

            // Put the clients on the last visited list, since we are about to interact with their lock
            foreach (var clientId in this.ClientIds)
            {
                // Each client is added for the current user, one awaited call at a time. This loop
                // runs only after a session was built, so an unsupported protocol or operation
                // throws before any list is changed.
                await this.Core.AssistedLivingManager.Model.AddToClientConvenienceList(
                    this.Core.AssistedLivingManager.Authorization.CurrentUserId,
                    clientId,
                    ClientConvenienceListType.LastVisited);
            }

            return session;
        }

        /// <summary>
        /// Stores the lock engine's own success report, which replaces the default of true.
        /// </summary>
        private void LockControlled(LockControlledEventArgs e)
        {
            this.lockControlSuccessful = e.LockEngineControlSuccessfull;
        }

        /// <summary>
        /// Keeps only the latest event; a second extraction replaces the first.
        /// </summary>
        private void ExtractedLockData(LockInformationEventArgs eventArgs)
        {
            this.lockInformationEventArgs = eventArgs;
        }

        /// <summary>
        /// Turns a session-creation failure into a CommunicationFailedLockReport. A
        /// DigitalKeyException supplies its error and minor codes; any other exception is recorded
        /// as Unknown with minor code NONE.
        /// </summary>
        internal override void CreateSessionFailedReport(Exception exception)
        {
            DigitalKeyException dke = exception as DigitalKeyException;

            Logger.Debug(DEBUG_TAG, "Adding comm-fail report for submission to backend 'later'");
            // LocationId is filled only when the object holder is a Location and is empty for
            // other holder types. The request reuses this request's Token and is created with
            // ImmediateSync set to false.
            var request = new DalviDex.AssistedLiving.DigitalKey.Request.CreateLockReportRequest(
                new CommunicationFailedLockReport()
                  {
                      ErrorCode = dke != null ? dke.ErrorCode : (int)DigitalKeyErrorCode.Unknown,
                      MinorErrorCode = dke != null ? dke.MinorErrorCode : DigitalKeyMinorErrorCode.NONE,
                      LockId = this.LockId,
                      LocationId = this.TypeOfObjectHolder == RenritoObjectHolderType.Location ? this.ObjectHolderId : string.Empty
                  },
                this.ClientIds.ToArray())
            { Token = this.Token, ImmediateSync = false };

            // The report request needs the executing core before Process is called. Process is not
            // awaited, and ForgetOrThrow receives this method's name.
            request.SetExecutingCore(this.Core);
            request.Process().ForgetOrThrow(nameof(this.CreateSessionFailedReport));
        }

        /// <summary>
        /// Loads the lock and the base response, then adds the values gathered during the session.
        /// The battery section can write the battery status locally, log analytics, or query the
        /// server.
        /// </summary>
        protected override async Task<LockControlResponse> CreateResponse()
        {
            Logger.Info(DEBUG_TAG, "Creating lock-control response");
            Lock lockObject = await this.Core.DigitalKeyManager.Model.GetLockByObjectId(this.LockId);
            LockControlResponse response = await base.CreateResponse();

            response.LockEngineControlSuccessfull = this.lockControlSuccessful;
            // Without any extracted lock data, depassivation is never suggested.
            response.AskForDepassivation = this.lockInformationEventArgs != null ? this.lockInformationEventArgs.IsLockPossiblyDepassivated : false;
            // This awaits the firmware check, which can send a GetCriticalFirmwareRequest.
            response.CriticalFirmwareUpgradeNeeded = await this.IsCriticalFirmwareUpgradeAvailable(lockObject, this.Type, this.lockInformationEventArgs);

            // Mains-powered locks skip the whole battery section and keep whatever BatteryStatus
            // the base response set.
            if (lockObject.BatteryPowered)
            {
                // The disastrous-level checks apply only to Lock and Unlock on locks that support
                // them. Arrive and Depart, or locks without that support, fall through to the
                // DisplayLockBatteryStatus setting.
                if (lockObject.SupportsBatteryLevelDisastrous &&
                      (this.Type == LockControlRequestType.Lock || this.Type == LockControlRequestType.Unlock))
                {
                    // The ?. makes each comparison lifted, so null lock data compares false and
                    // neither Acute branch fires. If a resistor lock passes this test, the next
                    // branch still checks BatteryValueAfter against the after-operation threshold.
                    // For example, BatteryValueBefore 20 against a before-threshold of 25 is
                    // enough to mark the lock Acute here.
                    if (lockObject.BatteryResistorSupported &&
                        ((this.lockInformationEventArgs?.BatteryValueBefore < lockObject.BatteryLevelDisastrousBeforeLockOperation) ||
                        (this.lockInformationEventArgs?.BatteryResistorValueAfter < lockObject.ResistorBatteryLevelDisastrous)))
                    {
                        Logger.Info(DEBUG_TAG, $"Battery status is considered ACUTE since, Resistor value: {this.lockInformationEventArgs.BatteryResistorValueAfter} < {lockObject.ResistorBatteryLevelDisastrous}");
                        response.BatteryStatus = DalviDex.AssistedLiving.DigitalKey.Model.BatteryStatus.Acute;
                        // Acute is saved on the lock with the current UTC time and the configured
                        // CriticalBatteryDenyLockCommunicationDelay, then tracked in analytics.
                        var timeSpan = this.Core.Settings.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay);
                        await this.Core.DigitalKeyManager.Model.UpdateLockBatteryStatus(this.LockId, DalviDex.AssistedLiving.DigitalKey.Model.BatteryStatus.Acute, TimeManager.GetTimeUTC(), timeSpan);
                        this.Core.Analytics.TrackEvent(
                            "Detected ACUTE battery status in lock.",
                            new Dictionary<string, string> { { "Battery resistor value", this.lockInformationEventArgs.BatteryResistorValueAfter.ToString() }, { "Lock operation type", this.Type.ToString() } });
                    }
                    else if ((this.lockInformationEventArgs?.BatteryValueBefore < lockObject.BatteryLevelDisastrousBeforeLockOperation) ||
                        (this.lockInformationEventArgs?.BatteryValueAfter < lockObject.BatteryLevelDisastrousAfterLockOperation))
                    {
                        Logger.Info(DEBUG_TAG, $"Battery status is considered ACUTE since, Before value: {this.lockInformationEventArgs.BatteryValueBefore} < {lockObject.BatteryLevelDisastrousBeforeLockOperation} After value: {this.lockInformationEventArgs.BatteryValueAfter} < {lockObject.BatteryLevelDisastrousAfterLockOperation}");
                        response.BatteryStatus = DalviDex.AssistedLiving.DigitalKey.Model.BatteryStatus.Acute;
                        var timeSpan = this.Core.Settings.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay);
                        await this.Core.DigitalKeyManager.Model.UpdateLockBatteryStatus(this.LockId, DalviDex.AssistedLiving.DigitalKey.Model.BatteryStatus.Acute, TimeManager.GetTimeUTC(), timeSpan);
                        this.Core.Analytics.TrackEvent(
                            "Detected ACUTE battery status in lock.",
                            new Dictionary<string, string> { { "Battery value before", this.lockInformationEventArgs.BatteryValueBefore.ToString() }, { "Battery value after", this.lockInformationEventArgs.BatteryValueAfter.ToString() }, { "Lock operation type", this.Type.ToString() } });
                    }
                }
                else if (this.Core.Settings.GetCoreSetting<bool>(DigitalKeySettingTypes.DisplayLockBatteryStatus))
                {
                    // The backend battery status is fetched only while the server connection
                    // reports Online. When offline, the response keeps its existing BatteryStatus.
                    if ((await this.Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true)) == ServerConnectionState.Online)
                    {
                        // This uses the core token from settings, not this request's Token.
                        var request = new GetLockBatteryStatusRequest() { LockId = this.LockId, Token = this.Core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken) };
                        request.SetExecutingCore(this.Core);
                        GetLockBatteryStatusResponse getLockBatteryStatusResponse = await request.Process();
                        response.BatteryStatus = getLockBatteryStatusResponse.Battery;
                    }
                }
                else
                {
                    // Reached for a battery-powered lock that did not take the disastrous-check
                    // path and has DisplayLockBatteryStatus turned off.
                    Logger.Debug(DEBUG_TAG, $"No battery warning due to backend DisplayLockBatteryStatus settings = {this.Core.Settings.GetCoreSetting<bool>(DigitalKeySettingTypes.DisplayLockBatteryStatus)} or no Acute status");
                }
            }

            Logger.Info(DEBUG_TAG, "Lock Control Completed");

            return response;
        }

        /// <summary>
        /// Gates the critical firmware flag through a fixed chain of checks, each of which can
        /// return false early: the protocol permission, lock data being present, the lock battery,
        /// the operation, the phone battery, firmware support, and finally a firmware file from the
        /// backend. August locks have no permission flag here and go straight to the later checks.
        /// </summary>
        private async Task<bool> IsCriticalFirmwareUpgradeAvailable(Lock lockInUse, LockControlRequestType lockControlRequestType, LockInformationEventArgs lockInformation)
        {
            if (lockInUse.Protocol == LockProtocolType.Harald &&
                !this.Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeHarald)
            {
                return false;
            }

            if (lockInUse.Protocol == LockProtocolType.Tyra &&
                !this.Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeTyra)
            {
                return false;
            }

            if (lockInformation == null)
            {
                return false;
            }

            // Returns false when a resistor lock's BatteryResistorValueAfter is below
            // ResistorBatteryLevelCritical, or when a lock without a resistor has
            // BatteryValueAfter below BatteryLevelCritical. For example, a lock without a
            // resistor, with an after value of 30 and a critical level of 40, stops here.
            if (!(lockInUse.BatteryResistorSupported &&
                lockInformation.BatteryResistorValueAfter >= lockInUse.ResistorBatteryLevelCritical) &&
                (lockInUse.BatteryResistorSupported || lockInformation.BatteryValueAfter < lockInUse.BatteryLevelCritical))
            {
                Logger.Info(DEBUG_TAG, $"Lock battery value: {(lockInUse.BatteryResistorSupported ? lockInformation.BatteryResistorValueAfter : (int?)lockInformation.BatteryValueAfter)} too low to even consider firmware upgrade, must be above: {lockInUse.BatteryLevelCritical}");
                return false;
            }

            // Only Arrive and Unlock can trigger the upgrade; Lock and Depart return false.
            if (!(lockControlRequestType == LockControlRequestType.Arrive) &&
                !(lockControlRequestType == LockControlRequestType.Unlock))
            {
                Logger.Info(DEBUG_TAG, $"Not correct lock operation: {lockControlRequestType} to trigger critical firmware updgrade");
                return false;
            }

            // A phone charge level below 0.5 blocks the upgrade. For example, 0.42 returns false
            // whatever the power source is.
            var powerLevel = SharedCore.Device.SharedEssentials.GetBattery.ChargeLevel;
            if (powerLevel < 0.5)
            {
                Logger.Info(DEBUG_TAG, $"Device battery charge level: {powerLevel}, current power source: {SharedCore.Device.SharedEssentials.GetBattery.PowerSource}. Firmware upgrade not allowed");
                return false;
            }

            Logger.Info(DEBUG_TAG, $"Device battery charge level: {powerLevel}, current power source: {SharedCore.Device.SharedEssentials.GetBattery.PowerSource}. Allowing Firmware upgrade");

            // FirmwareHelpers decides from the lock and its reported firmware version whether that
            // version can take a critical upgrade.
            if (!FirmwareHelpers.SupportsCriticalFirmwareUpgrade(lockInUse, lockInformation.FirmwareVersion, this.Core.NativeImplementations))
            {
                Logger.Info(DEBUG_TAG, "Found lock not supporting critical firmware");
                return false;
            }

            Logger.Info(DEBUG_TAG, $"Found lock firmware that supports Critical firmware updates, version {lockInformation.FirmwareVersion}");

            // The result is true only when the response carries a non-null FirmwareFile; a null
            // file means no upgrade is offered.
            var request = new GetCriticalFirmwareRequest() { Token = this.Core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken), LockId = lockInUse.ObjectId };

            request.SetExecutingCore(this.Core);

            GetFirmwareResponse getFirmwareResponse = await request.Process();
            var firmware = getFirmwareResponse.FirmwareFile;
            if (firmware != null)
            {
                Logger.Info(DEBUG_TAG, $"Found valid Critical Firmware in cache for Lock: {lockInUse.SerialNumber} File: {firmware.Name}");
                return true;
            }

            Logger.Info(DEBUG_TAG, "No valid firmware file found.");
            return false;
        }

        /// <summary>
        /// For a medicine cabinet, at least one of the current user's groups must map to this
        /// cabinet, otherwise LockOperationPermissionMissing is thrown. Other holder types skip
        /// this check. Either way, the base preconditions run afterwards.
        /// </summary>
        protected override async Task VerifyPreconditions()
        {
            if (this.TypeOfObjectHolder == RenritoObjectHolderType.MedicineCabinet)
            {
                var groups = await Core.AssistedLivingManager.Model.GetGroupsForResource(this.Core.AssistedLivingManager.Authorization.CurrentUserId);

                // The group ids are collected into a list and checked in a single mapping query. A
                // user with no groups fails this check.
                if (!(await this.Core.DigitalKeyManager.Model.HasGroupMedicineCabinetMapping(groups.Select(g => g.ObjectId).ToList(), this.ObjectHolderId)))
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.LockOperationPermissionMissing);
                }
            }

            await base.VerifyPreconditions();
        }
    }
}
