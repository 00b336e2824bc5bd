/*
 * Lock protocol families numbered 0 to 3, with Unknown fixed at 255.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public enum LockProtocolType
    {
        Harald,
        Tyra,
		August,
        Taurus,
        Unknown = 255
    }
}
