/*
 * Response of AbstractIncommingPushRequest; it adds nothing to AbstractResponse.
 */
using SharedCore.Response;

namespace SharedCore.Notifications.Response
{
    public class IncomingPushResponse : AbstractResponse
    {
        public IncomingPushResponse() : base()
        {
        }
    }
}
