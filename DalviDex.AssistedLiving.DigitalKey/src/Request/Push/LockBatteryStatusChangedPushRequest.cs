/*
 * Handles a push message saying that a lock's battery status has changed. It reads the lock id
 * from the message JSON, checks that the server connection is online, then asks the server for
 * that lock's battery status. It writes that status into the model together with the configured
 * deny delay for critical batteries. Failures inside the update are logged rather than rethrown,
 * so once the message is parsed the handler returns an empty push response.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Notifications.MessageContent;
using SharedCore.Notifications.Request;
using SharedCore.Notifications.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Exceptions;
using IncomingPushResponseAlias = SharedCore.Notifications.Response.IncomingPushResponse;

namespace DalviDex.AssistedLiving.DigitalKey.Request.Push
{
    public class LockBatteryStatusChangedPushRequest : AbstractIncommingPushRequest<IDigitalKeySupportedCore>
    {
        private readonly string DEBUG_TAG = "IncomingNotificationRequest";

        protected override async Task<IncomingPushResponseAlias> ProcessRequest()
        {
            // Parsing happens outside the try block, so an exception thrown here is not handled by
            // the catches below.
            JsonLockBatteryStatusChanged changedLock = JsonHelper.DeserializeObject<JsonLockBatteryStatusChanged>(Message);
            Logger.Info(DEBUG_TAG, $"Changed Lock Battery Status with Id: {changedLock.LockId}");
            try
            {
                SharedCore.Server.ServerConnectionState connectionState = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
                // An offline result becomes a NETWORK_NOT_REACHABLE error, which the first catch
                // logs at info level, so the server is never queried while offline.
                if (connectionState != SharedCore.Server.ServerConnectionState.SERVER_ONLINE)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.NETWORK_NOT_REACHABLE);
                }
                
                var result = await Core.DigitalKeyManager.Server.GetBatteryStatus(changedLock.LockId);
                // A null result skips the update and leaves the stored battery status as it was.
                if (result != null)
                {
                    var criticalBatteryDenyLockCommunicationDelay = Core.Settings.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay);
                    // The server's status value is cast to BatteryStatus and passed to the model
                    // with the critical-since time and the delay setting read for this message.
                    await Core.DigitalKeyManager.Model.UpdateLockBatteryStatus(changedLock.LockId, (BatteryStatus)result.BatteryStatus, result.BatteryCriticalSince, criticalBatteryDenyLockCommunicationDelay);
                }
            }
            catch (SharedCoreException sce)
            {
                // Only the network-unreachable code is logged as info; every other
                // SharedCoreException code is logged as an error.
                if (sce.GetEnumErrorCode() == SharedCoreErrorCode.NETWORK_NOT_REACHABLE)
                {
                    Logger.Info(DEBUG_TAG, $"Unable to update ChangeLockBatteryStatus from notification due to: {sce.Message}");
                }
                else
                {
                    Logger.Error(DEBUG_TAG, $"SharedCoreException when updating ChangeLockBatteryStatus from notification. Exception: {sce}", sce);    
                }
            }
            catch (AssistedLivingException ex)
            {
                Logger.Error(DEBUG_TAG, $"TellaRenException when updating ChangeLockBatteryStatus from notification. Exception: {ex}", ex);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Unhandled Exception when updating ChangeLockBatteryStatus from notification. Exception: {ex}", ex);
            }
            return new IncomingPushResponse();
        }
    }
}
