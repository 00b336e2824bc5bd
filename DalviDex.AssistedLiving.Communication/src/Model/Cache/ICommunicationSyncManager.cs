/*
 * Exposes the report handler that CommunicationSyncManager builds, without exposing the internal
 * class itself.
 */
#region ---------- Using Directives ----------------------------------------------------------- //
using DalviDex.AssistedLiving.Model.Cache;
#endregion

namespace DalviDex.AssistedLiving.Communication.Model.Cache
{
    public interface ICommunicationSyncManager
    {
        IReportHandler ReportHandler { get; }
    }
}
