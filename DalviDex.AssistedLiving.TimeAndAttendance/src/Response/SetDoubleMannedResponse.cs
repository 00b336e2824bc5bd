using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.SetDoubleMannedRequest"/>.
    /// </summary>
    public class SetDoubleMannedResponse : SharedCore.Response.AbstractResponse
    {
    }
}
