/*
 * An empty response that confirms initialization was handled.
 */
using SharedCore.Response;

namespace TellaRen.Response
{
    public class InitResponse : AbstractResponse
    {
        public InitResponse() : base() { }
    }
}
