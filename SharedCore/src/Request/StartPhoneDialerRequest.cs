/*
 * Checks that the native layer supports a phone dialer, then asks it to start one with Phonenumber
 * unchanged. A device without a dialer throws FunctionNotSupported, while a dialer that does not
 * start comes back as URLOpenedSuccessfully false.
 */
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// Opens the phone dialer of the device with a number.
    /// </summary>
    public class StartPhoneDialerRequest : AbstractNativeResourcesRequest
    {
        private const string DEBUG_TAG = "StartPhoneDialerRequest";

        public virtual string Phonenumber { get; set; } = string.Empty;

        protected override Task<NativeResourcesResponse> ProcessRequest()
        {
            if (!Core.NativeImplementations.SupportPhoneDialer())
            {
                throw new SharedCoreException(SharedCoreErrorCode.FunctionNotSupported, "The device has no phone dialer");
            }

            bool started = Core.NativeImplementations.StartPhoneDialer(Phonenumber);
            Logger.Debug(DEBUG_TAG, $"Phone dialer started: {started}");
            return Task.FromResult(new NativeResourcesResponse { URLOpenedSuccessfully = started });
        }
    }
}
