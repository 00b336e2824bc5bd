/*
 * Shows the locks that can be managed for one client or for one location, grouped into sections
 * for client locks, keysafe locks, medicine cabinet locks and location locks. The constructor
 * builds all four headers and repeaters hidden. InitializePage must then be awaited to fill them,
 * and it shows only the sections that end up with items. Tapping an item builds a ManageLock page,
 * awaits its InitializePage and pushes it. Client-owned locks are opened under the client's id,
 * while location locks use a location found for the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Model;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Pages;
using SharedUI.Controls.Repeaters.RepeaterView;
using Xamarin.Forms;
using DalviDex.AssistedLiving.DigitalKey.Extensions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;
using DalviDexSharedUI.CustomControls.Repeaters.Locks;
using DalviDexSharedUI.Helpers;

namespace DalviDexSharedUI.Pages
{
    public class SelectLockToManagePage : AbstractRenritoPage
    {
        private const string DEBUG_TAG = "SelectLockToManage";

        /// <summary>
        /// Only one of client and location is set, depending on which constructor ran, and the
        /// other stays null. InitializePage and the tap handlers branch on which one is present.
        /// </summary>
        private readonly Client client;
        private readonly Location location;

        // This is all designed for things to be plural
        // Not all of these are going to be used.
        private LockRepeater clientLocationLockList;
        /// <summary>
        /// All headers and repeaters are created in CreateMainView, run by both constructors,
        /// before InitializePage fills them.
        /// </summary>
        private LockRepeater clientLockList;
        private LockRepeater clientKeysafeLockList;
        private LockRepeater clientMedicineCabinetLockList;
        private Label headerClientLocks;
        private Label headerLocationLocks;
        private Label headerKeysafeLocks;
        private Label headerMedicineCabinetLocks;

        /// <summary>
        /// Unlike the location constructor, this one also sets the page AutomationId.
        /// </summary>
        public SelectLockToManagePage(Client selectedClient) : base(true, true)
        {
            AutomationId = SharedResources.AutomationIds.AutomationIds.DalviDexShared.SelectLockToManagePage.Page;

            client = selectedClient;

            Title = SharedResource.TextManageLocksPageTitle;
            IconImageSource = SharedControls.LoadIconAsSource("\uE955", SharedStyles.RenritoBlue, 24);

            Content = CreateMainView();
        }

        public SelectLockToManagePage(Location selectedLocation) : base(true, true)
        {
            // With client left null, the client, keysafe and medicine cabinet sections never get
            // items, so only the location section can appear.
            location = selectedLocation;

            Title = SharedResource.TextManageLocksPageTitle;
            IconImageSource = SharedControls.LoadIconAsSource("\uE955", SharedStyles.RenritoBlue, 24);

            Content = CreateMainView();
        }

        private ScrollView CreateMainView()
        {
            var mainLayout = SharedControls.GetMainLayout();

            // Add in a spacer to handle the header area
            mainLayout.Children.Add(SharedControls.GetSpacer(SharedStyles.BackgroundGrayColor, 24));

            // The order in which the sections are added sets their order on screen: client locks,
            // keysafe, medicine cabinets, then location locks.
            headerClientLocks = SharedControls.GetHeaderLabel(SharedResource.TextClientLocks.ToUpper());
            headerClientLocks.IsVisible = false;
            mainLayout.Children.Add(headerClientLocks);
            clientLockList = new LockRepeater { IsVisible = false };
            // The client, keysafe and medicine cabinet repeaters share one handler, because each
            // of them opens the lock under the client's id.
            clientLockList.ItemTapped += GenericClientLock_ItemTapped;

            mainLayout.Children.Add(clientLockList);

            headerKeysafeLocks = SharedControls.GetHeaderLabel(SharedResource.TextKeySafe.ToUpper());
            headerKeysafeLocks.IsVisible = false;
            mainLayout.Children.Add(headerKeysafeLocks);
            clientKeysafeLockList = new LockRepeater { IsVisible = false };
            clientKeysafeLockList.ItemTapped += GenericClientLock_ItemTapped;

            mainLayout.Children.Add(clientKeysafeLockList);

            headerMedicineCabinetLocks =
                SharedControls.GetHeaderLabel(SharedResource.TextMedicineCabinets.ToUpper());
            headerMedicineCabinetLocks.IsVisible = false;
            mainLayout.Children.Add(headerMedicineCabinetLocks);
            clientMedicineCabinetLockList = new LockRepeater { IsVisible = false };
            clientMedicineCabinetLockList.ItemTapped += GenericClientLock_ItemTapped;

            mainLayout.Children.Add(clientMedicineCabinetLockList);

            headerLocationLocks = SharedControls.GetHeaderLabel(SharedResource.TextLocationLocks.ToUpper());
            headerLocationLocks.IsVisible = false;
            mainLayout.Children.Add(headerLocationLocks);
            clientLocationLockList = new LockRepeater { IsVisible = false };
            // Location locks get their own handler, because the id passed on must be looked up per
            // lock rather than taken from the client.
            clientLocationLockList.ItemTapped += clientLocationLockList_ItemTapped;

            mainLayout.Children.Add(clientLocationLockList);

            // If we add a scroll view, it looks better

            return new ScrollView
            {
                Content = mainLayout
            };
        }

        private async void clientLocationLockList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast relies on InitializePage filling every repeater with LockItem objects.
            var locationLockItem = (LockItem)e.Item;

            // Figure out the Location for the lock
            // NOTE: this might not always be true, but it seems like this is how we've set it all up
            var locationsForLock = await Common.FindLocationsForLock(locationLockItem.LockDevice.ObjectId);

            // Need to get the location id..
            var locationId = string.Empty;

            // If the lookup returns null or an empty list, locationId stays an empty string and
            // ManageLock is still opened with it. If several locations match, only the first is
            // used.
            if (locationsForLock != null && locationsForLock.Count > 0)
            {
                locationId = locationsForLock[0].ObjectId;
            }

            // The new page's InitializePage is awaited before the push, so its data is loaded
            // before it is shown.
            var page = new ManageLock(locationLockItem.LockDevice, locationId);
            await page.InitializePage();
            await SharedAppUI.Current.NavigationService.PushAsync(page);
        }

        private async void GenericClientLock_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // When the page was opened for a location, there is no client id to pass, so the tap
            // is ignored.
            if (client == null)
            {
                return;
            }

            var clientLockItem = (LockItem)e.Item;

            var page = new ManageLock(clientLockItem.LockDevice, client.ObjectId);
            await page.InitializePage();
            await SharedAppUI.Current.NavigationService.PushAsync(page);
        }

        public override async Task InitializePage()
        {
            Logger.Info(DEBUG_TAG, "Page is initializing");

            // Get all locks for our client
            if (client != null)
            {
                var clientLockItems = new List<LockItem>();

                // Each lock is turned into a LockItem with a separate await inside the loop, so
                // the items are built one after another in the order the locks come back.
                var clientLocks = await client.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, false);
                foreach (var clientLock in clientLocks)
                {
                    clientLockItems.Add(await LockItem.CreateLockItem(clientLock));
                }

                // An empty result leaves both the header and the repeater hidden, as
                // CreateMainView left them.
                if (clientLockItems.Count > 0)
                {
                    clientLockList.ItemsSource = clientLockItems;
                    headerClientLocks.IsVisible = true;
                    clientLockList.IsVisible = true;
                }

                var clientKeysafes = new List<LockItem>();

                var keysafes = await client.ClientKeySafes(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, false);

                foreach (var keysafe in keysafes)
                {
                    // Each keysafe's locks are fetched in turn, and each item is created with its
                    // keysafe as well as the lock. All keysafes end up in one flat list.
                    var locks = await keysafe.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, false);
                    foreach (var keysafeLock in locks)
                    {
                        clientKeysafes.Add(await LockItem.CreateLockItem(keysafe, keysafeLock));
                    }
                }

                if (clientKeysafes.Count > 0)
                {
                    clientKeysafeLockList.ItemsSource = clientKeysafes;
                    headerKeysafeLocks.IsVisible = true;
                    clientKeysafeLockList.IsVisible = true;
                }

                var clientMedicalCabinets = new List<LockItem>();

                // Unlike the other lookups, the medicine cabinet query also passes the
                // DigitalKeyManager Authorization.
                var medicineCabinets = await client.ClientMedicineCabinets(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model,
                    AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization, false);
                foreach (var medicineCabinet in medicineCabinets)
                {
                    var locks = await medicineCabinet.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, false);
                    foreach (var medicineCabinetLock in locks)
                    {
                        clientMedicalCabinets.Add(await LockItem.CreateLockItem(medicineCabinet, medicineCabinetLock));
                    }
                }

                if (clientMedicalCabinets.Count > 0)
                {
                    clientMedicineCabinetLockList.ItemsSource = clientMedicalCabinets;
                    headerMedicineCabinetLocks.IsVisible = true;
                    clientMedicineCabinetLockList.IsVisible = true;
                }
            }

            // Get all locations for our client
            var locations = new LocationCollection();

            // A client takes precedence: its locations are fetched, and the location field is used
            // only when there is no client. If both are null, the list stays empty and no location
            // section is shown.
            if (client != null)
            {
                locations.AddRange(await client.ClientLocations(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, false));
            }
            else if (this.location != null)
            {
                locations.Add(this.location);
            }

            var clientLocations = new List<LockItem>();

            foreach (var location in locations)
            {
                var locks = await location.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, false);
                foreach (var locationLock in locks)
                {
                    var lockItem = await LockItem.CreateLockItem(location, locationLock);

                    // If we're a confidential site, we shouldn't show the user
                    // that this is a cabinet so that we can remove some ambiguity
                    if (client?.IsConfidentialityFlagged ?? false)
                    {
                        lockItem.Title = location.LockPlacement;
                    }

                    clientLocations.Add(lockItem);
                }
            }

            // The section is shown only when at least one location lock was found across all the
            // locations.
            if (clientLocations.Count > 0)
            {
                clientLocationLockList.ItemsSource = clientLocations;
                headerLocationLocks.IsVisible = true;
                clientLocationLockList.IsVisible = true;
            }
        }

        /// <summary>
        /// Nothing is released here, and the repeater ItemTapped handlers stay attached.
        /// </summary>
        public override void CleanUpPage()
        {
        }
    }
}
