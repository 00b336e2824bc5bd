namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Whether the lock can measure the energy cost of a lock operation.
    /// </summary>
    public class MeasuringEnergyCostSupportedLockReport : LockReport
    {
        public bool IsMeasuringEnergyCostSupported { get; set; }
    }
}
