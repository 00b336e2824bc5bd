/*
 * Response of a software update, carrying only the inherited cancelled flag.
 */
namespace SharedCore.Response
{
    public class UpdateApplicationSoftwareResponse : AbstractResponse
    {
        public UpdateApplicationSoftwareResponse() : base()
        {
        }
    }
}
