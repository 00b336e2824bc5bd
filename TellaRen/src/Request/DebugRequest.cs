/*
 * Loads every client from the local model, deletes them one by one inside one transaction, then
 * stores them all again inside a second transaction, each pass capped at about ten seconds.
 * Storage work begins only after the base preconditions pass and the server reports a connected
 * state. Each pass records its own exception and, in its finally block, rolls back on failure or
 * commits otherwise, so the two passes succeed or fail independently.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Server;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
namespace TellaRen.Request
{
    /// <summary>
    /// Debug request that stresses the local storage by removing and then storing all clients again.
    /// </summary>
    public class DebugRequest : AbstractLoggedInRequest<ServerSyncResponse>
    {
        /// <summary>
        /// Gets or sets if a download should be forced or not
        /// </summary>
        public bool ForceDownload { get; set; }

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Any state other than Connected aborts the request before storage is touched.
            ServerConnectionState status = await this.Core.ConnectionStatus.GetConnectionStatus<DalviDex.AssistedLiving.Server.ServerConnection>(true);
            if (status != ServerConnectionState.Connected)
            {
                throw new SharedCoreException(SharedCoreErrorCode.SharedCoreError_ServerNotReachable);
            }
        }

        protected override async Task<ServerSyncResponse> ProcessRequest()
        {
            Logger.Info(nameof(DebugRequest), "Spamming storage started");

            Exception exception = null;
            int removedCount = 0;

            // The list is read once, before the remove transaction, so the store pass writes back
            // these same in-memory objects after their stored copies are gone.
            var allClients = await this.Core.AssistedLivingManager.Model.GetAllClients();
            try
            {
                var start = DateTime.Now;
                await this.Core.AssistedLivingManager.Model.BeginTransaction();
                Logger.Info(nameof(DebugRequest), $"Found {allClients.Count} clients to remove");
                for (int i = 0; i < allClients.Count; i++)
                {
                    // Progress is logged every hundredth client, at indexes 0, 100, 200 and so on.
                    if (i % 100 == 0)
                    {
                        Logger.Info(nameof(DebugRequest), $"Removed {i} clients");
                    }

                    await this.Core.AssistedLivingManager.Model.RemoveClientByObjectId(allClients[i].ObjectId);
                    // Counts removals actually made, so the store pass knows how many clients it
                    // must restore before its time limit may stop it; with 500 clients and a stop
                    // after 300 removals this holds 300.
                    removedCount++;
                    // Checked after each removal, so at least one client is removed; the clock
                    // starts before BeginTransaction, so opening the transaction also counts
                    // toward the ten seconds.
                    if ((DateTime.Now - start).TotalSeconds > 10)
                    {
                        Logger.Info(nameof(DebugRequest), "10sec has passed during remove, ending spamming");
                        break;
                    }
                }
                Logger.Info(nameof(DebugRequest), "Spamming storage with remove completed");
            }
            catch (Exception e)
            {
                Logger.Info(nameof(DebugRequest), $"Exception when spamming storage with remove. Exception: {e}");
                exception = e;
            }
            finally
            {
                // The exception is set only in the catch, so a failed removal rolls back this
                // whole pass while a completed or time-limited one commits.
                if (exception != null)
                {
                    Logger.Info(nameof(DebugRequest), $"Rollback transaction after remove");
                    await this.Core.AssistedLivingManager.Model.RollbackTransaction();
                }
                else
                {
                    Logger.Info(nameof(DebugRequest), $"Commiting transaction after remove");
                    await this.Core.AssistedLivingManager.Model.CommitTransaction();
                }
            }

            // Reset so the store pass's finally reacts only to failures raised during storing.
            exception = null;
            try
            {
                var start = DateTime.Now;
                await this.Core.AssistedLivingManager.Model.BeginTransaction();
                Logger.Info(nameof(DebugRequest), $"Found {allClients.Count} clients to store");
                for (int i = 0; i < allClients.Count; i++)
                {
                    if (i % 100 == 0)
                    {
                        Logger.Info(nameof(DebugRequest), $"InsertedOrUpdated {i} clients");
                    }

                    // Example: with removedCount 300, the time limit is first honoured at index
                    // 299, where i + 1 equals 300.
                    await this.Core.AssistedLivingManager.Model.StoreClient(allClients[i]);
                    // If the remove pass stopped early, the clients it never removed are still
                    // stored again here; the time limit applies only once every removed client
                    // has been stored again.
                    if (i + 1 >= removedCount && (DateTime.Now - start).TotalSeconds > 10)
                    {
                        Logger.Info(nameof(DebugRequest), "10sec has passed, ending spamming during store");
                        break;
                    }
                }
                Logger.Info(nameof(DebugRequest), "Spamming storage with insert completed");
            }
            catch (Exception e)
            {
                Logger.Info(nameof(DebugRequest), $"Exception when spamming storage with insert. Exception: {e}");
                exception = e;
            }
            finally
            {
                // A failure here rolls back the stores, while the removals stay committed by the
                // first pass.
                if (exception != null)
                {
                    Logger.Info(nameof(DebugRequest), $"Rollback transaction after store");
                    await this.Core.AssistedLivingManager.Model.RollbackTransaction();
                }
                else
                {
                    Logger.Info(nameof(DebugRequest), $"Commiting transaction after store");
                    await this.Core.AssistedLivingManager.Model.CommitTransaction();
                }
            }
            Logger.Info(nameof(DebugRequest), "Spamming storage completed");

            // Both passes catch and only log their exceptions, so an empty response is returned
            // even when a pass failed.
            return new ServerSyncResponse();
        }
    }
}
