/*
 * Response carrying nothing beyond the cancelled flag it inherits.
 */
namespace SharedCore.Response
{
    public class ParseInterAppCommUrlResponse : AbstractResponse
    {
        public ParseInterAppCommUrlResponse() : base()
        {
        }
    }
}
