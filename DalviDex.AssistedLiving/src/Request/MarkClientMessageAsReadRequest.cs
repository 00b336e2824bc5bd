/*
 * Marks a client message as read for the current user, first in the local model and then, on a
 * best-effort basis, on the server. A missing message fails the request with an error. Once the
 * local mark is stored, any failure while checking the connection or calling the server is logged
 * and swallowed, so the request still returns a response. The local update has to come first so
 * that the read state is kept when the server cannot be reached.
 */
using System;
using SharedCore.Exceptions;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Exceptions;
using System.Threading.Tasks;
using SharedCore.Server;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using SharedResources.Resources;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.Request
{
    public class MarkClientMessageAsReadRequest : AbstractLoggedInRequest<MarkClientMessageAsReadResponse>
    {
        private readonly string DEBUG_TAG = "MarkClientMessageAsReadRequest";

        public string ClientMessageId { get; set; } = string.Empty;

        protected override async Task<MarkClientMessageAsReadResponse> ProcessRequest()
        {
            var clientMessage = await Core.AssistedLivingManager.Model.GetClientMessagesById(ClientMessageId);
            // This is the only case that escapes as an exception, and nothing has been changed
            // locally at this point.
            if (clientMessage == null)
            {
                throw new AssistedLivingException(AssistedLivingErrorCode.MissingClientMessage,
                    SharedResource.TextClientMessageAlreadyDeleted);
            }

            // mark as read locally
            await Core.AssistedLivingManager.Model.MarkClientMessageAsRead(ClientMessageId,
                Core.AssistedLivingManager.Authorization.CurrentUserId);

            try
            {
                //  try syncing to server immediately
                var connectionStatus = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
                // A missing connection is raised as a SharedCoreException so that it lands in the
                // matching catch below and the server call is skipped.
                if (connectionStatus != ServerConnectionState.Connected)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.NotConnected);
                }

                var success =
                    await Core.AssistedLivingManager.Server.ClientMessageMarkAsRead(ClientMessageId,
                        Core.AssistedLivingManager.Authorization.CurrentUserId);
            }
            catch(SharedCoreException e)
            {
                Logger.Error(DEBUG_TAG, $"SharedCoreException when marking ClientMessage as Read (This is okay). Exception: {e}", e);
            }
            catch (AssistedLivingException e)
            {
                Logger.Error(DEBUG_TAG, $"AssistedLivingException when marking ClientMessage as Read (This is okay). Exception: {e}", e);
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"AssistedLivingException when marking ClientMessage as Read (This is okay). Exception: {e}", e);
            }

            return new MarkClientMessageAsReadResponse();
        }
    }
}
