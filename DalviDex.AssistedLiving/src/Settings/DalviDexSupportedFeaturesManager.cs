/*
 * Holds a single critical-battery-support flag, false until set from within this assembly.
 */
namespace DalviDex.AssistedLiving.Settings
{
    public class DalviDexSupportedFeaturesManager
    {
        public DalviDexSupportedFeaturesManager()
        {
        }

        public bool IsCriticalBatteryStatusSupported { get; internal set; } = default;
    }
}
