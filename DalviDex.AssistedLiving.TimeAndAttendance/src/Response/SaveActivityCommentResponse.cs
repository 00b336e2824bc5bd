using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.SaveActivityCommentRequest"/>.
    /// </summary>
    public class SaveActivityCommentResponse : SharedCore.Response.AbstractResponse
    {
    }
}
