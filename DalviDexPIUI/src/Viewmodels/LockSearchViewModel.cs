/*
 * Turns nearby-lock discovery into a list of clients for the page. While a search runs,
 * OnLockFound adds entries to SearchResult according to each found lock's category. A lock's
 * linked clients, medicine cabinets or locations each get an entry, and other locks are listed by
 * serial number. Each entry is skipped when one with the same type and id is already listed. When
 * the search ends, OnSearchCompleted resolves the client, location and medicine-cabinet entries
 * into one client collection, deduplicated by ObjectId. It raises SearchCompleted with that
 * collection, or PageFailed with the exception. Lock entries add no clients.
 */
using SharedCore.Helpers;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.Model;
using TellaRen;
using DalviDexSharedUI.Models;
using SharedUI.Navigation;
using SharedUI.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DalviDexSharedUI.CustomControls;
using DalviDexSharedUI.Enums;
using DalviDexSharedUI.Helpers;
using DalviDexSharedUI.Viewmodels;

namespace DalviDexPIUI.Viewmodels
{
    public class LockSearchViewModel : AbstractLockSearchViewModel
    {
        private const string DEBUG_TAG = "LockSearchViewModel";

        /// <summary>
        /// Raised instead of SearchCompleted when the search ended with an exception.
        /// </summary>
        public event EventHandler<Exception> PageFailed;
        public event EventHandler<ClientCollection> SearchCompleted;

        public LockSearchViewModel(SharedUI.Navigation.INavigationService navigation, TellaRen.RenritoPhoneCoreApi core, string coreToken) : base(navigation, core, coreToken) { }

        /// <summary>
        /// The base handler runs first and is awaited, so its work on the search state finishes
        /// before the results are read here.
        /// </summary>
        protected override async Task OnSearchCompleted(Exception exception)
        {
            await base.OnSearchCompleted(exception);

            if (exception == null)
            {
                // Clients are deduplicated by ObjectId across all entry types. For example, a
                // client that appears as a Client entry and is also linked to a lock at a listed
                // location is added once.
                ClientCollection clientsConnectToFoundItems = new ClientCollection();

                foreach (var mixedItem in base.SearchResult)
                {
                    if (mixedItem.ItemType == MixedItemType.Client)
                    {
                        // A client id that resolves to null is skipped.
                        var newClient = await Common.FindClientByClientId(mixedItem.Id);

                        if (newClient != null && !clientsConnectToFoundItems.Any(client => client.ObjectId == newClient.ObjectId))
                        {
                            clientsConnectToFoundItems.Add(newClient);
                        }
                    }

                    // A location resolves through two hops: the locks at that location, then the
                    // clients of each lock.
                    if (mixedItem.ItemType == MixedItemType.Location)
                    {
                        var locks = await Common.FindLocksByLocationId(mixedItem.Id);

                        foreach (var @lock in locks)
                        {
                            var clients = await Common.FindClientsForLock(@lock.ObjectId);

                            foreach (var client in clients)
                            {
                                if (!clientsConnectToFoundItems.Any(c => c.ObjectId == client.ObjectId))
                                {
                                    clientsConnectToFoundItems.Add(client);
                                }
                            }
                        }
                    }

                    // A medicine cabinet resolves directly to its clients.
                    if (mixedItem.ItemType == MixedItemType.MedicineCabinet)
                    {
                        var clients = await Common.FindClientsByMedicineCabinetId(mixedItem.Id);
                        
                        foreach (var client in clients)
                        {
                            if (!clientsConnectToFoundItems.Any(c => c.ObjectId == client.ObjectId))
                            {
                                clientsConnectToFoundItems.Add(client);
                            }
                        }
                    }
                }

                // Raised only on success, possibly with an empty collection when no entry resolves
                // to a client.
                SearchCompleted?.Invoke(this, clientsConnectToFoundItems);
            }
            else
            {
                PageFailed?.Invoke(this, exception);
            }
        }

        /// <summary>
        /// Adds entries for one discovered device. The handling depends on the lock's category, and
        /// checks against SearchResult keep repeated sightings from adding duplicates.
        /// </summary>
        protected override async Task OnLockFound(DiscoveredObjectEventArgs<Lock> e)
        {
            var lo = e.Object;
            // A null object means the device is not a known lock, so only its serial number and
            // Bluetooth address are logged and nothing is listed.
            if (lo != null)
            {
                Logger.Debug(DEBUG_TAG, $"Lock found during discovery: {e.SerialNumber}");

                // Disconnected locks are logged and not added to the list.
                if (lo.Disconnected)
                {
                    Logger.Debug(DEBUG_TAG, $"Known but disconnected lock, this should now be displayed for non-locksmith");
                }
                else if (lo.Category == LockCategoryType.Client || lo.Category == LockCategoryType.MultipleClients)
                {
                    Logger.Debug(DEBUG_TAG, $"This is a Client lock/keysafe, adding as a Client to list");

                    var clients = await Common.FindClientsForLock(lo.ObjectId);

                    if (clients != null)
                    {
                        foreach (Client client in clients)
                        {
                            // The duplicate check matches on both type and id. A client reached
                            // through two different locks is listed once, tied to the first lock
                            // found.
                            if (!SearchResult.Any(mixedItem => mixedItem.ItemType == MixedItemType.Client && mixedItem.Id == client.ObjectId))
                            {
                                Logger.Debug(DEBUG_TAG, $"Adding Client: {client.Fullname?.MaskWithStars()} to list");
                                // The entry keeps the discovered lock but takes its id and name
                                // from the client, so later client lookups use the client's
                                // ObjectId.
                                SearchResult.Add(new RenritoMixedListItem(lo) { Id = client.ObjectId, DisplayName = client.Fullname, ItemType = MixedItemType.Client });
                            }
                        }
                    }
                }
                else if (lo.Category == LockCategoryType.MedicineCabinet)
                {
                    Logger.Debug(DEBUG_TAG, $"This is a MedicineCabinet lock, adding as a MedicinCabinet to list");

                    var cabinets = await Common.FindMedicineCabinetsForLock(lo.ObjectId);

                    if(cabinets != null)
                    {
                        foreach (MedicineCabinet cabinet in cabinets)
                        {
                            if (!SearchResult.Any(mixedItem => mixedItem.ItemType == MixedItemType.MedicineCabinet && mixedItem.Id == cabinet.ObjectId))
                            {
                                Logger.Debug(DEBUG_TAG, $"Adding MedicineCabinet: {cabinet.Fullname?.MaskWithStars()} to list");
                                string displayName = cabinet.Fullname;

                                // A cabinet with no name is shown by the serial number of its
                                // first lock in the digital key model. If it has no locks, the
                                // display name stays null or empty.
                                if (string.IsNullOrEmpty(displayName))
                                {
                                    var locks = await cabinet.GetLocks(core.DigitalKeyManager.Model);
                                    var firstLock = locks.FirstOrDefault();

                                    if (firstLock != null)
                                    {
                                        displayName = firstLock.SerialNumber;
                                    }
                                }

                                SearchResult.Add(new RenritoMixedListItem(lo) { Id = cabinet.ObjectId, DisplayName = displayName, ItemType = MixedItemType.MedicineCabinet });
                            }
                        }
                    }
                }
                else if (lo.Category == LockCategoryType.Location)
                {
                    Logger.Debug(DEBUG_TAG, $"This is a Location lock, adding as a Location to list");

                    var locations = await Common.FindLocationsForLock(lo.ObjectId);

                    if(locations != null)
                    {
                        foreach (Location location in locations)
                        {
                            if (!SearchResult.Any(mixedItem => mixedItem.ItemType == MixedItemType.Location && mixedItem.Id == location.ObjectId))
                            {
                                Logger.Debug(DEBUG_TAG, $"Adding Location: {location.Fullname.MaskWithStars()} to list");
                                SearchResult.Add(new RenritoMixedListItem(lo) { Id = location.ObjectId, DisplayName = location.Fullname, ItemType = MixedItemType.Location });
                            }
                        }
                    }
                }
                else
                {
                    // Locks of any other category are listed by their own ObjectId and serial
                    // number.
                    SearchResult.Add(new RenritoMixedListItem(lo) { Id = lo.ObjectId, DisplayName = lo.SerialNumber, ItemType = MixedItemType.Lock });
                }
            }
            else
            {
                Logger.Debug(DEBUG_TAG, $"Unknown device found Serial:{e.SerialNumber} BluetoothAddress: {e.Address}");
            }
        }

        /// <summary>
        /// Tapping a lock has no effect here.
        /// </summary>
        protected override Task OnLockTapped(object parameter)
        {
            return Task.CompletedTask;
        }
    }
}
