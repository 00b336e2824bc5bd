/*
 * Firmware upgrade result that adds nothing to the inherited session fields.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class LockUpgradeFirmwareResponse : AbstractB3fotaLockSessionResponse
    {
    }
}
