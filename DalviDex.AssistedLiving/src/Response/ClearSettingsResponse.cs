/*
 * Clearing settings can report that registration must be done again.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Response
{
    public class ClearSettingsResponse : AbstractResponse
    {
        public bool NeedRegistration { get; set; }
    }
}
