using SQLite;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Ordered from best to worst; the comparison that finds the worst battery depends on this
    /// order.
    /// </summary>
    public enum BatteryStatus
    {
        Unknown = -1,
        Normal = 0,
        Low = 1,
        Critical = 2,
        Acute = 3,
        Discharged = 4,
        // Names the app pages use: Out and None are the empty battery, AlmostEmpty is low.
        NORMAL = Normal, CRITICAL = Critical, ACUTE = Acute, AlmostEmpty = Low, Out = Discharged, None = Discharged
    }
}
