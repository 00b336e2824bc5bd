using SharedCore.Response;

namespace TellaRen.Response
{
    /// <summary>
    /// An empty response that confirms preparation for suspension was handled.
    /// </summary>
    public class PrepareForSuspensionResponse : AbstractResponse
    {
        public PrepareForSuspensionResponse() : base() { }
    }
}
