using DalviDex.AssistedLiving.TimeAndAttendance.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    /// <summary>
    /// The base class for requests answering with a GetServicesResponse.
    /// </summary>
    public abstract class AbstractGetServicesRequest : DalviDex.AssistedLiving.Request.AbstractLoggedInRequest<GetServicesResponse, ITimeAndAttendanceSupportedCore>
    {
    }
}
