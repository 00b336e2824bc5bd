/*
 * Declares an empty abstract base that fixes the response of activity requests to
 * GetActivityResponse and their core to ITimeAndAttendanceSupportedCore.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;
using DalviDex.AssistedLiving.Server;
using SharedCore.Time;
using SharedCore.Request;
using SharedCore.Settings;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    public abstract class AbstractActivityRequest : DalviDex.AssistedLiving.Request.AbstractLoggedInRequest<GetActivityResponse, ITimeAndAttendanceSupportedCore>
    {

    }
}
