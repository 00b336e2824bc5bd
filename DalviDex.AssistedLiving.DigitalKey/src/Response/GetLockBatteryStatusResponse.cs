/*
 * Result carrying a lock's BatteryStatus, which only this assembly can set.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class GetLockBatteryStatusResponse : AbstractResponse
    {
        public BatteryStatus Battery { get; internal set; }
    }
}
