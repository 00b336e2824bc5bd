/*
 * Creates a client message written by the current user: it builds the message with a new id, marks
 * it as read by its writer, requires an authenticated connection, sends a create call and a
 * mark-as-read call to the server, then stores the message locally. The local store happens only
 * when the server create succeeded; otherwise RequestFailed is thrown. The message object is built
 * before the connection check, so an offline attempt still generates an id but sends and stores
 * nothing.
 */
using SharedCore.Exceptions;
using SharedCore.Server;
using SharedCore.Time;
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.Request
{
    public class WriteClientMessageRequest : AbstractLoggedInRequest<WriteClientMessagesResponse>
    {
        #region Properties
        public String ClientId { get; set; } = String.Empty;

        public String Message { get; set; } = String.Empty;
        #endregion

        #region Overrides
        protected override async Task<WriteClientMessagesResponse> ProcessRequest()
        {
            ClientMessage clientMessage;

            clientMessage = new ClientMessage();
            // The id is generated on the client in hyphenated "D" form, for example 36 characters
            // such as xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx, so the read-by entry and both server
            // calls can refer to it before the server has seen the message.
            clientMessage.ObjectId = Guid.NewGuid().ToString("D");
            clientMessage.WrittenByResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId;
            clientMessage.ClientId = ClientId;
            clientMessage.Message = Message;
            // The writer is recorded as a reader from the start, so the stored copy already counts
            // the author as having read it.
            clientMessage.ReadBy = new ClientMessageReadByCollection();
            clientMessage.ReadBy.Add(new ClientMessageReadBy()
            {
                ClientMessageId = clientMessage.ObjectId,
                ResourceId = clientMessage.WrittenByResourceId
            });
            clientMessage.WrittenAt = TimeManager.GetTimeUTC();

            // Ensure that we are connected
            ServerConnectionState serverConnectionState = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);

            if (serverConnectionState != ServerConnectionState.Authenticated)
                throw new SharedCoreException(SharedCoreErrorCode.RequiresConnection);

            // Send to server (try to always have this first in order to always receive response locally from server so that messages are correct)
            bool clientMessageSentToServer = await Core.AssistedLivingManager.Server.CreateClientMessage(clientMessage);
            // Sent after the create call because it refers to the ObjectId that the create call
            // has just sent to the server.
            bool clientMessageReadSentToServer = await Core.AssistedLivingManager.Server.ClientMessageMarkAsRead(
                clientMessage.ObjectId, Core.AssistedLivingManager.Authorization.CurrentUserId);

            // Only the create result decides the outcome here: true stores the message locally,
            // and false throws without storing it.
            if (clientMessageSentToServer == true)
                await Core.AssistedLivingManager.Model.StoreClientMessage(clientMessage);
            else
                throw new SharedCoreException(SharedCoreErrorCode.RequestFailed);

            return new WriteClientMessagesResponse();
        }
        #endregion
    }
}
