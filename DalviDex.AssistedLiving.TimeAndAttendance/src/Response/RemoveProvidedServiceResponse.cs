namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.RemoveProvidedServiceRequest"/>.
    /// </summary>
    public class RemoveProvidedServiceResponse : SharedCore.Response.AbstractResponse
    {
    }
}
