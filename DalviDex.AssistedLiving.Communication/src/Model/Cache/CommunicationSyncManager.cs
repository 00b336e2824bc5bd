/*
 * Wires communication data into the shared sync machinery. It builds one report handler over the
 * model manager, server connector and connection status. When the shared sync manager signals a
 * full cache clear, it clears the communication database, which also resets the module's refresh
 * timestamps.
 */
#region ---------- Using Directives ----------------------------------------------------------- //
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

using DalviDex.AssistedLiving.Communication.Server;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Cache;

using SharedCore.Authorization;
using SharedCore.Server;
using SharedCore.Model;
using SharedCore;
#endregion

namespace DalviDex.AssistedLiving.Communication.Model.Cache
{
    internal class CommunicationSyncManager : ICommunicationSyncManager
    {
        #region ---------- Instance fields ------------------------------------------------------ //
        private readonly CommunicationModelManager modelManager;
        #endregion


        #region ---------- Constructors --------------------------------------------------------- //
        /// <summary>
        /// Internal constructor to make sure that this class is only created
        /// within this assembly.
        /// </summary>
        internal CommunicationSyncManager(IAssistedLivingSyncManager assistedLivingSyncManager, 
                                          CommunicationModelManager modelManager,
                                          CommunicationServerConnector serverConnector,
                                          IConnectionStatusManager connectionStatus)
        {
            //+ Save the model manager for later use
            this.modelManager = modelManager;
            // Created once per sync manager and exposed through ReportHandler for the lifetime of
            // this object.
            this.ReportHandler = new ReportHandler(modelManager, serverConnector, connectionStatus);
            assistedLivingSyncManager.OnFullCacheClear += AssistedLivingSyncManager_OnFullCacheClear;
        }
        #endregion


        public IReportHandler ReportHandler { get; }

        /// <summary>
        /// Returns a Task to match the async event type, and finishes only when the database clear
        /// has finished.
        /// </summary>
        private async Task AssistedLivingSyncManager_OnFullCacheClear()
        {
            await modelManager.ClearDatabase();
        }
    }
}
