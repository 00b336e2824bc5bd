using SharedCore.Notifications.Response;
using SharedCore.Request;

namespace SharedCore.Notifications.Request
{
    /// <summary>
    /// Handles one push message of a module on an initialized core. Message is the JSON content
    /// of the push.
    /// </summary>
    public abstract class AbstractIncommingPushRequest<C> : AbstractInitializedRequest<IncomingPushResponse, C> where C : ISharedCore
    {
        public string Message { get; set; } = string.Empty;
    }
}
