/*
 * Handles an incoming push that reports a client message was removed. It reads the message id from
 * the JSON body, logs it and deletes that message through the model, then returns an empty
 * response.
 */
using DalviDex.AssistedLiving.Notifications.MessageContent;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Notifications.Request;
using System.Threading.Tasks;
using SharedCore.Notifications.Response;

namespace DalviDex.AssistedLiving.Request.Push
{
    public class ClientMessageRemovedPushRequest : AbstractIncommingPushRequest<IAssistedLivingSupportedCore>
    {
        private readonly string DEBUG_TAG = "IncomingNotificationRequest";

        protected override async Task<IncomingPushResponse> ProcessRequest()
        {
            var clientMessageRemoved = JsonHelper.DeserializeObject<JsonClientMessageRemoved>(Message);

            Logger.Debug(DEBUG_TAG, $"Removing ClientMessage with Id: {clientMessageRemoved.ClientMessageId}", "ProcessRequest");

            // This step changes only the local model and makes no server call. No exception is
            // caught here, so a failed deserialize or removal reaches the caller.
            await Core.AssistedLivingManager.Model.RemoveClientMessageById(clientMessageRemoved.ClientMessageId);

            return new IncomingPushResponse();
        }
    }
}
