/*
 * Deletes one client message: it requires an authenticated server connection, confirms the message
 * exists in the local model, asks the server to delete it, and removes the local copy only after
 * the server reports success. Every failure path throws, so a RemoveClientMessageResponse is
 * returned only when the server and the local model both drop the message.
 */
using SharedCore.Exceptions;
using SharedCore.Server;
using SharedResources.Resources;
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.Request
{
    public class RemoveClientMessageRequest : AbstractLoggedInRequest<RemoveClientMessageResponse>
    {
        #region Properties
        /// <summary>
        /// Defaults to an empty string and is not checked here; an empty or unknown id is caught by
        /// the local lookup below as a missing message.
        /// </summary>
        public String ClientMessageId { get; set; } = String.Empty;    
        #endregion

        #region Overrides
        protected override async Task<RemoveClientMessageResponse> ProcessRequest()
        {
            ClientMessage? clientMessage;
            Boolean completedAsSuccess;

            // Ensure that we are connected
            ServerConnectionState serverConnectionState = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);

            // Any state other than Authenticated throws before the model or the server is touched,
            // so nothing is removed while offline.
            if (serverConnectionState != ServerConnectionState.Authenticated)
                throw new SharedCoreException(SharedCoreErrorCode.RequiresConnection);

            // Verify that the client message actually exists
            clientMessage = await Core.AssistedLivingManager.Model.GetClientMessagesById(ClientMessageId);

            // A message missing locally is reported as already deleted, and no server call is
            // made.
            if (clientMessage == null)
                throw new AssistedLivingException(AssistedLivingErrorCode.MissingClientMessage, SharedResource.TextClientMessageAlreadyDeleted);

            // Send to server (try to always have this first in order to always receive response locally from server so that messages are correct)
            completedAsSuccess = await Core.AssistedLivingManager.Server.DeleteClientMessage(ClientMessageId);

            // When the server returns false, the same already-deleted error is thrown and the
            // local copy is kept.
            if (completedAsSuccess == true)
                await Core.AssistedLivingManager.Model.RemoveClientMessageById(ClientMessageId);
            else
                throw new AssistedLivingException(AssistedLivingErrorCode.MissingClientMessage, SharedResource.TextClientMessageAlreadyDeleted);

            return new RemoveClientMessageResponse();
        } 
        #endregion
    }
}
