namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    /// <summary>
    /// State of a Mobile BankID signing session, as the server's status call reports it.
    /// </summary>
    public enum TimesheetSignStatus
    {
        Pending,
        Failed,
        Done
    }
}
