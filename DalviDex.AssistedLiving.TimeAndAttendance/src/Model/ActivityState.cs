namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// State of a client or resource activity. The *Reported states mean the server has accepted the change.
    /// </summary>
    public enum ActivityState
    {
        Ongoing,
        OngoingReported,
        Ended,
        EndedReported,
        Declined,
        DeclinedReported,
        ValidationFailure,
        Conflict,
        Deleted
    }
}
