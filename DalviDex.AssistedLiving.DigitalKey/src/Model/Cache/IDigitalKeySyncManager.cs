/*
 * Sets out the contract for a sync component. Its two asynchronous sync calls each report success
 * as a bool, and an asynchronous event lets several handlers subscribe.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

using SharedCore.Helpers;
using SharedResources;

using System.Net.Http;

namespace DalviDex.AssistedLiving.DigitalKey.Model.Cache
{
    public interface IDigitalKeySyncManager
    {
        event AsyncEventHandlerHelper.MultiAsyncEventHandler AccessesRefreashed;
        DateTime AccessSanitizeTime { get; set; }
        Task<bool> SyncDisconnectedLocks();
        Task<bool> SyncLockAccessSchedules();
    }
}
