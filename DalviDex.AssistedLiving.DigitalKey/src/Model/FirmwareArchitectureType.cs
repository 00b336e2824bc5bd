/*
 * The two firmware architectures, with Arm as 1 and Pic as 2.
 */
using SQLite;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public enum FirmwareArchitectureType
    {
        Arm = 1,
        Pic = 2
    }
}
