/*
 * Routes an incoming push message to the module request that handles its content type. The type
 * string is parsed to NotificationContentType; the matching push request receives the raw Message
 * and this request's core and is processed; then an empty response is returned. Types that are
 * unknown or have no case are only logged.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Communication.Request.Push;
using DalviDex.AssistedLiving.DigitalKey.Request.Push;
using DalviDex.AssistedLiving.Request.Push;
using DalviDex.AssistedLiving.TimeAndAttendance.Request.Push;
using SharedCore;
using SharedCore.Logging;
using SharedCore.Notifications;
using SharedCore.Notifications.Request;
using SharedCore.Request;
using TellaRen.Response;

namespace TellaRen.Request
{
    /// <summary>
    /// A push message received by the phone. MessageType names its NotificationContentType (by
    /// name or number) and decides which module handles Message, the module's JSON content.
    /// </summary>
    public class IncomingNotificationRequest : AbstractInitializedRequest<IncomingNotificationResponse, RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = "IncomingNotificationRequest";

        public string Id { get; set; } = string.Empty;

        public string MessageType { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;

        protected override async Task<IncomingNotificationResponse> ProcessRequest()
        {
            // TryParse ignores case and also accepts numeric strings, so IsDefined is needed to
            // reject numbers with no member: "999" parses but falls back to Unknown. An empty
            // MessageType fails to parse and also becomes Unknown.
            if (!Enum.TryParse(MessageType, true, out NotificationContentType contentType) || !Enum.IsDefined(typeof(NotificationContentType), contentType))
            {
                contentType = NotificationContentType.Unknown;
            }

            Logger.Info(DEBUG_TAG, $"Push message {Id} of type {MessageType} ({contentType})");

            switch (contentType)
            {
                case NotificationContentType.ClientMessageUpdated:
                    await ProcessPush(new ClientMessageUpdatedPushRequest());
                    break;
                case NotificationContentType.ClientMessageRemoved:
                    await ProcessPush(new ClientMessageRemovedPushRequest());
                    break;
                case NotificationContentType.LockBatteryStatusChanged:
                    await ProcessPush(new LockBatteryStatusChangedPushRequest());
                    break;
                case NotificationContentType.ResourceMessageCreated:
                    // ResourceMessageCreated is handled by the administration message request.
                    await ProcessPush(new AdministrationMessageCreatedPushRequest());
                    break;
                case NotificationContentType.PlannedWorkShiftUpdated:
                    await ProcessPush(new PlannedWorkshiftUpdatedPushRequest());
                    break;
                // Unknown, and any parsed type without a case here, ends in a warning, and the
                // caller gets the same response as for a handled type.
                default:
                    Logger.Warn(DEBUG_TAG, $"No handler for push message {Id} of type {MessageType}");
                    break;
            }

            return new IncomingNotificationResponse();
        }

        /// <summary>
        /// The message and the executing core must be set before Process runs. Process is awaited,
        /// so a failure in the module request propagates out of ProcessRequest.
        /// </summary>
        private async Task ProcessPush<C>(AbstractIncommingPushRequest<C> pushRequest) where C : ISharedCore
        {
            pushRequest.Message = Message;
            pushRequest.SetExecutingCore(Core);
            await pushRequest.Process();
        }
    }
}
