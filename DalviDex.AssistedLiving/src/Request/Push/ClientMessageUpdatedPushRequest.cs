/*
 * Handles an incoming push that reports a client message changed. It reads the client id and
 * message id from the JSON body and fetches that client's messages from the server. It then maps
 * the matching message and its read-by entries into the model and stores it. Every exception is
 * caught and logged, so the push always gets an empty response. An offline server is an expected
 * case and is logged only at info level.
 */
using DalviDex.AssistedLiving.Notifications.MessageContent;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Notifications.Request;
using SharedCore.Server;
using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Objects;
using SharedCore.Notifications.Response;

namespace DalviDex.AssistedLiving.Request.Push
{
    public class ClientMessageUpdatedPushRequest : AbstractIncommingPushRequest<IAssistedLivingSupportedCore>
    {
        private readonly string DEBUG_TAG = "IncomingNotificationRequest";

        protected override async Task<IncomingPushResponse> ProcessRequest()
        {
            var clientMessageUpdatedContent = JsonHelper.DeserializeObject<JsonClientMessageUpdated>(Message);

            Logger.Debug(DEBUG_TAG, $"Updated ClientMessage with Id: {clientMessageUpdatedContent.ClientMessageId} for ClientId: {clientMessageUpdatedContent.ClientId}", "ProcessRequest");

            try
            {
                // Checking the connection first turns the offline case into a ServerUnreachable
                // exception, which the catch below treats as routine.
                if (await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>() != SharedCore.Server.ServerConnectionState.Online)
                {
                    throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.ServerUnreachable);
                }

                // The server returns every message for the client, and the updated one is found by
                // matching its InternalId to the id from the push.
                var response = await Core.AssistedLivingManager.Server.GetClientMessages(clientMessageUpdatedContent.ClientId);

                var clientMessage = response.ClientMessages.FirstOrDefault(x => x.InternalId == clientMessageUpdatedContent.ClientMessageId);

                // A message missing from the server's list is skipped: nothing is stored, and the
                // usual empty response follows.
                if (clientMessage != null)
                {
                    var clientMessageModel = Core.AssistedLivingManager.Server.Mapper.MapToModel<JsonClientMessage, ClientMessage>(clientMessage);
                    // ReadBy is refilled by hand so that each entry's ClientMessageId is set to
                    // the model's ObjectId, which links it to its parent message.
                    clientMessageModel.ReadBy = new ClientMessageReadByCollection();
                    foreach (var readBy in clientMessage.ReadBy)
                    {
                        var readByModel = Core.AssistedLivingManager.Server.Mapper.MapToModel<JsonClientMessageReadBy, ClientMessageReadBy>(readBy);
                        readByModel.ClientMessageId = clientMessageModel.ObjectId;
                        clientMessageModel.ReadBy.Add(readByModel);
                    }

                    await Core.AssistedLivingManager.Model.StoreClientMessage(clientMessageModel);
                }
            }
            catch (SharedCoreException e)
            {
                // Only ServerUnreachable returns early. Other codes are logged as errors and fall
                // through to the same empty response.
                if(e.GetEnumErrorCode() == SharedCore.Exceptions.SharedCoreErrorCode.ServerUnreachable)
                {
                    Logger.Info(DEBUG_TAG, $"Unable to update ClientMessage from notification due to: {e.Message}", "ProcessRequest");
                    return new IncomingPushResponse();
                }

                Logger.Error(DEBUG_TAG, $"SharedCoreException when updating ClientMessage from notification. Exception: {e}", e, "ProcessRequest");
            }
            catch (AssistedLivingException e)
            {
                Logger.Error(DEBUG_TAG, $"TellaRenException when updating ClientMessage from notification. Exception: {e}", e, "ProcessRequest");
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Unhandled Exception when updating ClientMessage from notification. Exception: {e}", e, "ProcessRequest");
            }

            return new IncomingPushResponse();
        }
    }
}
