/*
 * Extends the common assisted living authorization with granted time and attendance permissions
 * and the current organization id.
 */
using DalviDex.AssistedLiving.Authorization;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Authorization
{
    public interface ITimeAndAttendanceAuthorization : ICommonAssistedLivingAuthorization
    {
        GrantedTimeAndAttendancePermission Permissions { get; }
        string CurrentOrganizationId { get; }
    }
}
