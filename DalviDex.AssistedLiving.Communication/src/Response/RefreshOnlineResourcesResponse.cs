using SharedCore.Response;

namespace DalviDex.AssistedLiving.Communication.Response
{
    /// <summary>
    /// The refreshed lists are CommunicationManager.OnlineResources and OfflineResources.
    /// </summary>
    public class RefreshOnlineResourcesResponse : AbstractResponse
    {
    }
}
