using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.RemoveSpecifiedTimeRequest"/>.
    /// </summary>
    public class RemoveSpecifiedTimeResponse : SharedCore.Response.AbstractResponse
    {
    }
}
