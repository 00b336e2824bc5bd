using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using SharedCore.Model;
using SharedCore.Sessions.Transports;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// This request is made in preparation for upgrading a lock with new firmware
    /// </summary>
    internal class LockBootModeRequest : AbstractLockSingleSessionRequest<LockUpgradeFirmwareResponse>
    {
        /// <summary>
        /// Tag for debug logging
        /// </summary>
        private const string DEBUG_TAG = nameof(LockBootModeRequest);

        /// <summary>
        /// The transport over which to make the attempt to put the lock into boot mode.
        /// </summary>
        public LockTransportType BootModeLockTransport { get; set; } = LockTransportType.Unknown;

        /// <summary>
        /// This event is fired if it is determined that in a 'suitable' configuration this boot-mode session requires the lock to be reset physically using the power-button.
        /// This event is fired really early in the sequence.
        /// </summary>
        public event Action RequireButtonPress;

        /// <summary>
        /// The version to upgrade to... This is only set if the transfer is triggered by an actual firmware upgrade (and NOT if the lock just needs to run in boot-mode).
        /// This is set by the code doing the upgrade, but can not be set by the ViewModel/UI doing a manual trigger...
        /// </summary>
        public SoftwareVersion Version { get; set; }

        /// <summary>
        /// No report is made for a failed firmware request
        /// </summary>
        /// <param name="exception">The exception that caused this request to fail</param>
        internal override void CreateSessionFailedReport(Exception exception)
        {
        }

        /// <summary>
        /// Creates a session suitable for putting the lock in boot-mode - which implies fetching firmware file content from core...
        /// </summary>
        /// <param name="lockObject">Digital-key model object representing the lock in question</param>
        /// <returns>Session to do as requested</returns>
        /// <exception cref="DigitalKeyException">If the lock protocol is not supported or the lock can not be upgraded</exception>
        internal override Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Lock lockObject)
        {
            // The log names LockTransport while the session below is built with
            // BootModeLockTransport; the two may differ.
            Logger.Info(DEBUG_TAG, $"Creating 'suitable' session for putting the lock {LockId} into bootmode for boot-mode transport {LockTransport}");

            // Only Harald and Tyra locks get a boot-mode session; any other protocol ends in a
            // DigitalKeyException.
            switch (lockObject.Protocol)
            {
                // A Harald boot-mode session needs the target Version, so a manual boot-mode
                // trigger without a Version is rejected here.
                case LockProtocolType.Harald:
                    // For a Harald lock we need to know what firmware we're upgrading to...
                    if (Version == null)
                    {
                        Logger.Info(DEBUG_TAG, "Opps -- lock does NOT support OTA upgrades!");
                        // A null Version is reported as FirmwareUpgradeNotSupported rather than as
                        // a missing argument.
                        throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareUpgradeNotSupported, $"Lock does NOT support OTA firmware upgrades");
                    }
                    HaraldBootModeSession haraldBootmodeSession = new HaraldBootModeSession(transport, ClientIds, lockObject.ObjectId, Version, BootModeLockTransport, Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.DigitalKeyManager.Server, Core.ConnectionStatus, Core.NativeImplementations);
                    // The handler reads RequireButtonPress when the session fires, so subscribers
                    // added after the session is created are still reached.
                    haraldBootmodeSession.RequireButtonPress += () =>
                    {
                        if (RequireButtonPress == null)
                        {
                            Logger.Info(DEBUG_TAG, $"RequireButtonPress IS NULL!!");
                        }
                        // With no subscriber the event is only logged and dropped; nothing waits
                        // for the button press.
                        RequireButtonPress?.Invoke();
                    };
                    return Task.FromResult<AbstractSession>(haraldBootmodeSession);

                // Tyra needs no target Version, but it takes the assisted-living authorization
                // that Harald does not.
                case LockProtocolType.Tyra:
                    AbstractSession tyraBootmodeSession = new TyraBootModeSession(transport, ClientIds, lockObject.ObjectId, BootModeLockTransport, Core.AssistedLivingManager.Authorization, Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.NativeImplementations);
                    return Task.FromResult(tyraBootmodeSession);

                default:
                    // Reached for Unknown or any protocol added later without a case here.
                    Logger.Warn(DEBUG_TAG, "No boot-mode session could be created...");
                    throw new DigitalKeyException(DigitalKeyErrorCode.Unknown, $"Invalid/unsupported lock protocol ({lockObject.Protocol})");
            }
        }

        /// <summary>
        /// We don't allow cancelling...
        /// </summary>
        /// <returns>The thruth...</returns>
        public override bool IsCancellable() => false;
    }

    /// <summary>
    /// This request is made to transfer/upgrade a lock to a new firmware/version...
    /// </summary>
    internal class LockTransferFirmwareRequest : AbstractLockSingleSessionRequest<LockUpgradeFirmwareResponse>
    {
        /// <summary>
        /// Tag for debug logging
        /// </summary>
        private const string DEBUG_TAG = nameof(LockTransferFirmwareRequest);

        /// <summary>
        /// The content of the firmware file for performing the transfer...
        /// </summary>
        public FirmwareFile FirmwareFile { get; set; }

        /// <summary>
        /// The events signalling that the lock is on <paramref name="percentageComplete"/> complete,
        /// and expected to finish within <paramref name="timeLeft"/> if nothing is wrong...
        /// </summary>
        public event Action<int, TimeSpan> OnProgressChange;

        /// <summary>
        /// No report is made for a failed firmware request
        /// </summary>
        /// <param name="exception">The exception that caused this request to fail</param>
        internal override void CreateSessionFailedReport(Exception exception)
        {
        }

        /// <summary>
        /// Creates a session to transfer new firmware to the lock (assuming the lock is running in bootmode)...
        /// </summary>
        /// <param name="lockObject">Digital-key model object representing the lock in question</param>
        /// <returns>Session to do as requested</returns>
        /// <exception cref="ArgumentNullException">If the firmware file or its content is missing</exception>
        internal override async Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Lock lockObject)
        {
            // The firmware file must be set before the session is created; the transfer cannot
            // start without it.
            if (FirmwareFile == null)
            {
                throw new ArgumentNullException("Missing FirmwwareFile");
            }
            // Content is loaded here because the caller may have passed only the file description.
            await FirmwareFile.LoadContent(Core.DigitalKeyManager.Model); // This may not have been loaded by caller...
            // Checked after loading, since LoadContent can leave FileContent null when the content
            // is not available locally.
            if (FirmwareFile.FileContent == null)
            {
                throw new ArgumentNullException("Missing FirmwareContent");
            }

            // We don't really care about the lock -- we're talking to a bootloader without any real knowledge of what lock has been plugged...
            Logger.Info(DEBUG_TAG, $"Creating lock-session for the actual transfer/upgrade lock {lockObject}, assuming it's in boot-mode...");
            // The bootloader session gets no lock identity; only the transport and the firmware
            // decide what is sent.
            BootloaderSession session = new BootloaderSession(transport, FirmwareFile, Core.Settings, Core.Analytics);

            // Handle progress updates...
            session.OnProgressChange += (percentageComplete, timeLeft) => OnProgressChange?.Invoke(percentageComplete, timeLeft);
            // Progress is forwarded per event, so subscribers to this request's OnProgressChange
            // see every update from the session.
            return session;
        }

        /// <summary>
        /// We don't allow cancelling...
        /// </summary>
        /// <returns>The thruth...</returns>
        public override bool IsCancellable() => false;
    }
}
