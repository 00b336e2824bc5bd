namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The temperature measured by the lock, in whole degrees Celsius.
    /// </summary>
    public class TemperatureValueLockReport : LockReport
    {
        public int ValueCelsius { get; set; }
    }
}
