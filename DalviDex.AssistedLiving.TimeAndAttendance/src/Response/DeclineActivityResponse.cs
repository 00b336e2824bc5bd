using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.DeclineActivityRequest"/>.
    /// </summary>
    public class DeclineActivityResponse : SharedCore.Response.AbstractResponse
    {

    }
}
