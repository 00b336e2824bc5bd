using SharedCore.Response;
using DalviDex.AssistedLiving.Communication.Model;

namespace DalviDex.AssistedLiving.Communication.Response
{
    /// <summary>
    /// The valid messages addressed to the logged-in resource, newest first, each with its read
    /// flag.
    /// </summary>
    public class RefreshAdministrationMessagesResponse : AbstractResponse
    {
        public AdministrationMessageCollection AdministrationMessages { get; set; } = new AdministrationMessageCollection();
    }
}
