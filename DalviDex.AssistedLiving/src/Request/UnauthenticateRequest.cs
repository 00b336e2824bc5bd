/*
 * Logs the current resource out. It resets the workspace, then either tells the server about the
 * logout when online or files an offline-logout report otherwise, and last removes the resource's
 * authorization. Errors from the server logout are logged, and the local logout still goes on.
 */
using SharedCore.Helpers;
using SharedCore.Request;
using SharedCore.Exceptions;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Response;
using SharedCore.Logging;
using System;
using System.Threading.Tasks;
using SharedCore;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Request
{
    public class UnauthenticateRequest : AbstractLoggedInRequest<UnauthenticateResponse, IAssistedLivingSupportedCore>
    {
        private const string DEBUG_TAG = "UnauthenticateRequest";

        public string LogoutReason { get; set; } = string.Empty;

        protected override async Task<UnauthenticateResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, "Logout started", "ProcessRequest");

            Core.AssistedLivingManager.CurrentWorkspace.ResetWorkspace();

            var connStatus = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>();

            // The two branches exclude each other. The server logout runs only when online, and
            // the report holding the user id and UTC time is filed only when not.
            if (connStatus == SharedCore.Server.ServerConnectionState.Online)
            {
                try
                {
                    await Core.AssistedLivingManager.Server.Logout();
                }
                catch (Exception e)
                {
                    Logger.Error(DEBUG_TAG, $"Exception during OnlineLogout. Exception: {e}", e, "ProcessRequest");
                }
            }
            else
            {
                // The report request reuses this request's token. Its task goes to ForgetOrThrow
                // and is not awaited here.
                new CreateReportRequest(new ResourceLoggedOutOfflineReport() { ResourceId =  Core.AssistedLivingManager.Authorization.CurrentUserId, LoggedOutAt =  SharedCore.Time.TimeManager.GetTimeUTC() })
                {
                    Token = this.Token,
                }.SetExecutingCore(Core).Process().ForgetOrThrow();
            }

            // This runs after both branches, so the CurrentUserId used for the offline report is
            // read before authorization is removed.
            await Core.AssistedLivingManager.Authorization.UnauthorizeResource();

            Logger.Info("Logout", "Logout finished", "ProcessRequest");

            return new UnauthenticateResponse();
        }
    }
}
