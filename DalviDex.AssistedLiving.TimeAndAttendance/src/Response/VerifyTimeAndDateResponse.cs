using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Respresents the response of <see cref="Request.VerifyTimeAndDateRequest"/>.
    /// </summary>
    public class VerifyTimeAndDateResponse : SharedCore.Response.AbstractResponse
    {
        
    }
}
