using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    /// <summary>
    /// Response object for RemoveFirmwareContentRequest
    /// </summary>
    public class RemoveFirmwareContentResponse : AbstractResponse
    {

        /// <inheritdoc />
        public RemoveFirmwareContentResponse()
        {
        }
    }
}
