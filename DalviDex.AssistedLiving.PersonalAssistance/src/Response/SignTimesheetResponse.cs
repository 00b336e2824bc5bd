using SharedCore.Response;

namespace DalviDex.AssistedLiving.PersonalAssistance.Response
{
    /// <summary>
    /// Success is true when the server confirmed the signature.
    /// </summary>
    public class SignTimesheetResponse : AbstractResponse
    {
        public bool Success { get; set; }
    }
}
