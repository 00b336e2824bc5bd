namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A client visit planned in a planned workshift.
    /// </summary>
    public class PlannedClientActivity : Activity
    {
        public string ClientId { get; set; } = string.Empty;
        public bool IsCompleted { get; set; }
    }
}
