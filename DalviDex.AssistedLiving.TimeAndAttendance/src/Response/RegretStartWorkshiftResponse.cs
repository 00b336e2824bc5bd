using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.RegretStartWorkshiftRequest"/>.
    /// </summary>
    public class RegretStartWorkshiftResponse : SharedCore.Response.AbstractResponse
    {
    }
}
