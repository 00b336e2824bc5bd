/*
 * Public request kinds for lock parameters: Get is 0 and Set is 1.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public enum LockParametersRequestType
    {
        Get,
        Set
    }
}
