/*
 * Loads and caches the locks that belong to a client, key safe, location or medicine cabinet, and
 * derives the worst battery status among them. GetLocks caches under the LockCollection type in
 * the holder's ObjectHolderCache. It fills that entry through GetLocksForObjectHolder, which picks
 * the ModelManager query by holder type.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;
using ModelManager = DalviDex.AssistedLiving.DigitalKey.Model.ModelManager;

namespace DalviDex.AssistedLiving.DigitalKey.Extensions
{
    public static class RenritoObjectHolderExtensions
    {

        public static async Task<BatteryStatus> GetWorstBatteryStatus(this RenritoObjectHolder renritoObjectHolder, ModelManager modelManager)
        {
            var worstBatteryStatusSoFar = BatteryStatus.Unknown;

            // Always refreshes, so the status reflects the latest lock data rather than the cached
            // data.
            var locks = await renritoObjectHolder.GetLocks(modelManager, true).ConfigureAwait(false);
            foreach (var thisLock in locks)
            {
                // Higher enum values count as worse, and Unknown is -1, so any battery-powered
                // lock with a known status raises the result. For example, Low (1) and Critical
                // (2) give Critical. Locks that are not battery powered are skipped, and when no
                // battery-powered lock is found the result stays Unknown.
                if (thisLock.BatteryPowered && thisLock.LastKnownBatteryStatus > worstBatteryStatusSoFar)
                {
                    worstBatteryStatusSoFar = thisLock.LastKnownBatteryStatus;
                }
            }

            return worstBatteryStatusSoFar;
        }

        public static async Task<LockCollection> GetLocks(this RenritoObjectHolder renritoObjectHolder, ModelManager modelManager, bool doRefresh = false)
        {
            if (!renritoObjectHolder.ObjectHolderCache.ContainsKey(typeof(LockCollection)) || doRefresh)
            {
                var locks = await GetLocksForObjectHolder(renritoObjectHolder, modelManager);
                renritoObjectHolder.ObjectHolderCache.TryRemove(typeof(LockCollection), out _);
                renritoObjectHolder.ObjectHolderCache.TryAdd(typeof(LockCollection), locks);
            }
            renritoObjectHolder.ObjectHolderCache.TryGetValue(typeof(LockCollection), out object? result);
            return result as LockCollection ?? new LockCollection();
        }

        public static Task<LockCollection> GetLocksForObjectHolder(this RenritoObjectHolder renritoObjectHolder, ModelManager modelManager)
        {
            // Any other holder type gets an empty collection without a ModelManager query.
            return renritoObjectHolder.GetRenritoObjectHolderType() switch
            {
                RenritoObjectHolderType.Client => modelManager.GetLocksByClientId(renritoObjectHolder.ObjectId),
                RenritoObjectHolderType.KeySafe => modelManager.GetLocksByKeysafeId(renritoObjectHolder.ObjectId),
                RenritoObjectHolderType.Location => modelManager.GetLocksByLocationId(renritoObjectHolder.ObjectId),
                RenritoObjectHolderType.MedicineCabinet => modelManager.GetLocksByMedicineCabinetId(renritoObjectHolder.ObjectId),
                _ => Task.FromResult(new LockCollection()),
            };
        }
    }
}
