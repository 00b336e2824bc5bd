namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    /// <summary>
    /// Awaiting, Pending, Rejected and Unsigned come from the server's todo list; Signed and
    /// Cosigned from its done list.
    /// </summary>
    public enum TimesheetStatus
    {
        Awaiting,
        Pending,
        Rejected,
        Unsigned,
        Signed,
        Cosigned
    }
}
