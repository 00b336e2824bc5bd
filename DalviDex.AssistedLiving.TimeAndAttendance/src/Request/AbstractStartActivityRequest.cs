using DalviDex.AssistedLiving.TimeAndAttendance.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    /// <summary>
    /// The base class for every request that starts an activity in the active workshift.
    /// </summary>
    public abstract class AbstractStartActivityRequest : AbstractWorkshiftStartedRequest<StartActivityResponse, ITimeAndAttendanceSupportedCore>
    {
    }
}
