using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.EditActivityRequest"/>.
    /// </summary>
    public class EditActivityResponse : SharedCore.Response.AbstractResponse
    {
    }
}
