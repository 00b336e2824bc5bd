/*
 * Result carrying a KeySafeCollection that starts as an empty collection rather than null.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class GetKeySafesResponse : AbstractResponse
    {
        public KeySafeCollection KeySafes { get; set; } = new KeySafeCollection();
    }
}
