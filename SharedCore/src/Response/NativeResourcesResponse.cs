/*
 * Response telling whether a native request opened its URL successfully.
 */
namespace SharedCore.Response
{
    public class NativeResourcesResponse : AbstractResponse
    {
        public NativeResourcesResponse() : base()
        {
        }

        public bool URLOpenedSuccessfully { get; set; }
    }
}
