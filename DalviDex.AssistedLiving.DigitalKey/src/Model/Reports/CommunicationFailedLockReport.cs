namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Communication with the lock failed; the codes are those of the exception that ended the session.
    /// </summary>
    public class CommunicationFailedLockReport : LockReport
    {
        public int ErrorCode { get; set; }

        public int MinorErrorCode { get; set; }
    }
}
