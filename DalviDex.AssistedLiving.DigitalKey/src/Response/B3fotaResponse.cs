/*
 * B3fota result type that adds nothing to its inherited fields.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class B3FotaResponse : AbstractB3fotaLockSessionResponse
    {
    }
}
