/*
 * Runs one session against a single lock and turns its failures into the exceptions callers see.
 * ProcessRequest gets the session from the subclass through CreateLockSession. While RunSession
 * executes, it forwards the transport's analytics events to Core.Analytics, and it detaches that
 * handler before any captured exception is rethrown. Transfer-progress callbacks go to the base
 * class first and are then logged with their counters and estimated times.
 */
using System;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Sessions;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	/// <summary>
	/// Subclasses decide which session to build; this layer only adds the single-session run, the
	/// error mapping and the event forwarding.
	/// </summary>
	public abstract class AbstractLockSingleSessionRequest<R> : AbstractB3fotaLockSessionRequest<R> where R : AbstractB3fotaLockSessionResponse, new()
	{
		private readonly string DEBUG_TAG = "AbstractLockSingleSessionRequest";

        /// <summary>
        /// Supplies the session that ProcessRequest runs; it is awaited before the event handler is
        /// attached, so a failure here propagates without any unsubscribe being needed.
        /// </summary>
        internal abstract Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Lock lockObject);

        internal override async Task ProcessRequest(AbstractSessionTransport transport, Lock lockObject)
        {
            Logger.Debug(DEBUG_TAG, "Single lock session requested, marking Core as busy (no timer ticks)");
            var session = await CreateLockSession(transport, lockObject);

            // Holds the failure so it can be rethrown only after the finally block has removed the
            // event handler.
            Exception sessionException = null;

            try
            {
                // Forward AppCenterTrackEvents
                transport.OnAppCenterTrackEvent += Transport_OnAppCenterTrackEvent;

                await RunSession(session);
            }
            catch (Exception exception)
            {
                Logger.Warn(DEBUG_TAG, "Single-session execution failed!", exception);
                // Only the two command-level codes become a SharedCoreException with the original
                // as inner exception; other DigitalKeyException codes and all other exception
                // types are rethrown unchanged.
                if (exception is DigitalKeyException digitalKeyException)
                {
                    // Hide command exceptions
                    if (digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.BluetoothCommandNotSupported || digitalKeyException.GetEnumErrorCode() == DigitalKeyErrorCode.BluetoothInvalidCommand)
                    {
                        Logger.Info(DEBUG_TAG, $"LockDevice: {LockId} dosn't support command: {digitalKeyException.MinorErrorCode}");
                        sessionException = new SharedCoreException(SharedCoreErrorCode.BluetoothCommandNotSupported, digitalKeyException);
                    }
                    else
                    {
                        sessionException = digitalKeyException;
                    }
                }
                else
                {
                    sessionException = exception;
                }
            }
            finally
            {
                transport.OnAppCenterTrackEvent -= Transport_OnAppCenterTrackEvent;
            }

            if(sessionException != null)
            {
                throw sessionException;
            }
        }

        private void Transport_OnAppCenterTrackEvent(object sender, AppCenterEventTrackEventArgs e)
        {
            var optionaldMetadata = e.OptionalMetadata;
            // Adds device make, model and version plus the OS release to the event's own metadata
            // object before handing it to analytics.
            optionaldMetadata.Add("DeviceInformation", $"{SharedCore.Device.SharedEssentials.GetDeviceInfo.Manufacturer} - {SharedCore.Device.SharedEssentials.GetDeviceInfo.Model} - {SharedCore.Device.SharedEssentials.GetDeviceInfo.VersionString}");
            optionaldMetadata.Add("Device OS-Version", Core.NativeImplementations.GetOperatingSystem().ReleaseVer);
            Core.Analytics.TrackEvent(e.EventName, optionaldMetadata);
        }

        internal override void B3fotaTransferProgress(B3fotaSessionTransferProgressEventArgs args)
        {
            base.B3fotaTransferProgress(args);
            // ETA values are truncated to whole seconds by the int cast, so a SessionETA of 12.9 s
            // is logged as 12s.
            Logger.Info(DEBUG_TAG, $"B3FOTA transfer SyncId: {args.SyncId} Offset: {args.Offset} ChunkSize: {args.ChunkSize} Progress: {args.Progress}% Session NbrOfBytes: {args.NbrOfSentBytes} Total NbrOfBytes: {args.TotalNbrOfBytesSent} FW-size: {args.TotalNbrOfBytes} Session ETA: {(int)args.SessionETA.TotalSeconds}s Total ETA: {(int)args.TotalETA.TotalSeconds}s");
        }
    }
}
