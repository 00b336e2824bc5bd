using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// A licensed request that uses a resource of the device outside the app (maps, phone dialer,
    /// other apps).
    /// </summary>
    public abstract class AbstractNativeResourcesRequest : AbstractActivatedLicenseRequest<NativeResourcesResponse, ISharedCore>
    {
    }
}
