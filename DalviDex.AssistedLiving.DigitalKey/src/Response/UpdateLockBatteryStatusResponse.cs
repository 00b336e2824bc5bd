using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    /// <summary>
    /// Response object for updating the lock battery status
    /// </summary>
    public class UpdateLockBatteryStatusResponse : AbstractResponse
    {
        /// <inheritdoc />
        public UpdateLockBatteryStatusResponse()
        {
        }
    }
}
