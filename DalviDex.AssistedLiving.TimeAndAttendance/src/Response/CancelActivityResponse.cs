using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.CancelActivityRequest"/>.
    /// </summary>
    public class CancelActivityResponse : SharedCore.Response.AbstractResponse
    {

    }
}
