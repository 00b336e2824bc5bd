#region ---------- Using Directives ----------------------------------------------------------- //
using System;
using System.Threading.Tasks;

using static SharedCore.Helpers.AsyncEventHandlerHelper;

using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Server;
using DalviDex.AssistedLiving.Communication.Authorization;
#endregion

namespace DalviDex.AssistedLiving.Communication
{

    /// <summary>
    /// Public surface of the communication module: refresh events, cached online and offline
    /// resources, and authorization.
    /// </summary>
    public interface ICommunicationManager
    {
        #region ---------- Events --------------------------------------------------------------- //

        event EventHandler ResourceOnlineStatusRefreshed;

        /// <summary>
        /// Async event, so a handler can await its work, unlike ResourceOnlineStatusRefreshed.
        /// </summary>
        event SingleAsyncEventHandler AdministrationMessagesRefreshed;
        #endregion

        #region ---------- Properties ----------------------------------------------------------- //
        /// <summary>
        /// Time of the last refresh of online resources.
        /// </summary>
        DateTime OnlineResourcesLastRefresh { get; }
        DateTime AdministrationMessagesLastRefresh { get; }
        CommunicationModelManager CommunicationModelManager { get; }
        CommunicationServerConnector CommunicationServerConnector { get; }
        ResourceOnlineStatusCollection OnlineResources { get; }
        ResourceOnlineStatusCollection OfflineResources { get; }
        ICommunicationAuthorization Authorization { get; }
        #endregion

        #region ---------- Functions ------------------------------------------------------------ //
        /// <summary>
        /// This function initialize all data related to the Communication manager.
        /// </summary>
        Task Init();

        /// <summary>
        /// This function should be called when a refresh has occured. This is used
        /// to trigger the ResourceOnlineStatusRefreshed event
        /// </summary>
        void OnResourceOnlineStatusRefreshed();

        /// <summary>
        /// Refreshes the administration messages.
        /// </summary>
        Task RefreshAdministrationMessages();

        #endregion
    }
}
