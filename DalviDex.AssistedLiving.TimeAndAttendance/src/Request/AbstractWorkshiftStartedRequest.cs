using System.Threading.Tasks;
using SharedCore.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Exceptions;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    /// <summary>
    /// Base of the requests that work on the active workshift; they fail before processing when
    /// no workshift is active.
    /// </summary>
    public abstract class AbstractWorkshiftStartedRequest<R, C> : DalviDex.AssistedLiving.Request.AbstractLoggedInRequest<R, C>
        where R : AbstractResponse
        where C : ITimeAndAttendanceSupportedCore
    {
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            if (Core.TimeAndAttendance.CurrentWorkspace.ActiveWorkshift == null)
            {
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingWorkshift);
            }
        }
    }
}
