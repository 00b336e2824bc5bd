namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// State of a performed workshift. The *Reported states mean the server has accepted the change.
    /// </summary>
    public enum WorkshiftState
    {
        Ongoing,
        OngoingReported,
        EndedReported,
        ApprovedReported,
        ValidationFailure,
        Conflict,
        Deleted
    }
}
