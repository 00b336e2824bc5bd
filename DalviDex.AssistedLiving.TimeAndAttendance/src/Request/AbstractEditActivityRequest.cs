/*
 * Abstract base for edit requests. It adds no members and only types the workshift-started base
 * with EditActivityResponse.
 */
using SharedCore.Time;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    public abstract class AbstractEditActivityRequest : AbstractWorkshiftStartedRequest<EditActivityResponse, ITimeAndAttendanceSupportedCore> 
    {





    }
}
