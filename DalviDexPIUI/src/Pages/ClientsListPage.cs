/*
 * Shows the clients in two tabs: an "all" tab that pages through the client list fetched by
 * InitializePage, and a "latest" tab filled by a separate last-visited request. Typing in either
 * search bar restarts a one-shot timer, and when it fires the matching list is rebuilt on the main
 * thread. The all tab keeps a shared offset into availableClients that both SetupAllClientsList
 * and the list's load-more command advance, and a semaphore lets only one load-more run at a time.
 * A cache synchronization clears isClientsLoaded and reruns InitializePage. Tapping a client opens
 * SelectedClientPage and forwards its lock event.
 */
using Rg.Plugins.Popup.Extensions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Controls;
using SharedUI.Controls.ListViews;
using SharedUI.Controls.SegmentControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDexSharedUI;
using DalviDexSharedUI.CustomControls.Repeaters.ClientsRepeater;

namespace DalviDexPIUI.Pages
{
    public class ClientsListPage : AbstractDalviDexPIBasePage
    {
        private const string DEBUG_TAG = nameof(ClientsListPage);

        /// <summary>
        /// Page size for the all tab, set to 50 in the constructor and read only through
        /// NumberOfClientsToLoad.
        /// </summary>
        private readonly int numberOfClientsToLoad;

        /// <summary>
        /// Backing collection of the all list; because it is observable, items that load-more
        /// appends show up without reassigning ItemsSource.
        /// </summary>
        private readonly ObservableCollection<ClientItem> clientToDisplay;
        private readonly StackLayout allTab;
        private readonly StackLayout latestTab;

        private readonly System.Timers.Timer searchAllClientsTimer;
        private readonly System.Timers.Timer searchLatestClientsTimer;

		/// <summary>
		/// Gates the search timers and tells InitializePage whether to rebuild both lists; false
		/// until the first load finishes and again after each cache synchronization.
		/// </summary>
		private bool isClientsLoaded = false;
        /// <summary>
        /// Set while a tapped client's page is being built, so further taps are ignored until it is
        /// pushed or fails.
        /// </summary>
        private bool isLoadingPage = false;

        /// <summary>
        /// Index in availableClients where the next page of the all tab starts.
        /// </summary>
        private int currentClientOffset = 0;

        public int CurrentClientOffset
        {
            get
            {
                // Clamped to the client count, e.g. 75 clients with a stored offset of 100 reads
                // as 75, so a page read from availableClients never starts past its end.
                if (currentClientOffset >= availableClients.Count)
                    return availableClients.Count;
                return currentClientOffset;
            }
            set
            {
                currentClientOffset = value;
            }
        }

        /// <summary>
        /// Size of the next page: the full page size, or only what is left. At offset 75 of 75 it
        /// returns 0, which is what stops the do-loops that page through the list.
        /// </summary>
        public int NumberOfClientsToLoad
        {
            get
            {
                var pageEnd = (CurrentClientOffset + numberOfClientsToLoad);
                var clientCount = availableClients.Count;

                if (pageEnd > clientCount) //50 + 50 = 100 > 75
                {

                    if (availableClients.Count - CurrentClientOffset < 0)
                        return 0;
                    return availableClients.Count - CurrentClientOffset; //75 - 50 = 25
                }

                return numberOfClientsToLoad;
            }
        }

        private SharedUI.Controls.CustomSearchBar allSearchBar;

        private SharedUI.Controls.CustomSearchBar latestSearchBar;

        private ClientCollection availableClients;

        public event EventHandler<string> LockControlCompleted;

        private AutoLoadingListView<ClientStandardCell, ClientItem> allClientList;
        private AutoLoadingListView<ClientStandardCell, ClientItem> latestClientList;

		/// <summary>
		/// Lets only one load-more run at a time, so two runs can't read the same offset and add
		/// the same clients twice.
		/// </summary>
		readonly SemaphoreSlim LoadingClientsMutex = new SemaphoreSlim(1, 1);

        /// <summary>
        /// How long typing must pause before a search runs.
        /// </summary>
        private const double SearchDelayMilliseconds = 1000;

        /// <summary>
        /// The "all" tab shows first; the segment control switches between the tabs. The lists are
        /// filled by InitializePage, and again after every cache synchronization.
        /// </summary>
        public ClientsListPage() : base(true, true)
        {
            AutomationId = AutomationIds.PI.DigitalKeyManagement.ClientsListPage.PageId;
            IconImageSource = SharedControls.LoadIconAsSource("\uE91E", SharedStyles.RenritoBlue, 24);

            numberOfClientsToLoad = 50;
            clientToDisplay = new ObservableCollection<ClientItem>();

            // With AutoReset false each Start fires Elapsed once, SearchDelayMilliseconds later;
            // the TextChanged handlers restart it to debounce typing.
            searchAllClientsTimer = new System.Timers.Timer(SearchDelayMilliseconds) { AutoReset = false };
            searchAllClientsTimer.Elapsed += SearchAllClientsTimer_TimerTick;
            searchLatestClientsTimer = new System.Timers.Timer(SearchDelayMilliseconds) { AutoReset = false };
            searchLatestClientsTimer.Elapsed += SearchLatestClientsTimer_TimerTick;

            var segmentControl = new SegmentControl { AutomationId = AutomationIds.PI.DigitalKeyManagement.ClientsListPage.ChangeSegmentController };
            segmentControl.AddSegment(icon: SharedControls.LoadIconAsSource("\ue918"));
            segmentControl.AddSegment(icon: SharedControls.LoadIconAsSource("\ue917"));
            segmentControl.SelectedSegmentIndexChanged += SegmentControl_SelectedSegmentChanged;

            allTab = CreateAllClientsTab();
            latestTab = CreateLatestClientsTab();
            // Only the all tab is visible at first; SegmentControl_SelectedSegmentChanged swaps
            // the two.
            latestTab.IsVisible = false;

            TopLayout.Children.Add(segmentControl);
            TopLayout.Children.Add(allTab);
            TopLayout.Children.Add(latestTab);

            // Unsubscribed in CleanUpPage; until then every cache synchronization reloads this
            // page.
            DalviDexSharedUI.AbstractDalviDexSharedUI.Core.AssistedLivingManager.Cache.OnCacheSynchronizeCompleted += Cache_OnCacheSynchronizeCompleted;
        }

        #region Interactions

        /// <summary>
        /// Runs on a timer thread, so the whole search is posted to the main thread: progress is
        /// shown, the search bar loses focus, and SetupAllClientsList rebuilds the list from offset
        /// 0 with the current search text.
        /// </summary>
        private void SearchAllClientsTimer_TimerTick(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                Logger.Debug(DEBUG_TAG, $"Timer ticked updating UI-AllClientList", nameof(SearchAllClientsTimer_TimerTick));

                await SharedAppUI.Current.NavigationService.ShowProgress("..", false, true,nameof(SearchAllClientsTimer_TimerTick));
                allSearchBar.Unfocus();
                await Task.Delay(10);
                await SetupAllClientsList();
                await SharedAppUI.Current.NavigationService.HideProgress(false,nameof(SearchAllClientsTimer_TimerTick));
            });
        }

        /// <summary>
        /// Same flow as the all tab, but it reloads the latest list from the server, using the
        /// latest search bar's text as the filter.
        /// </summary>
        private void SearchLatestClientsTimer_TimerTick(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                Logger.Debug(DEBUG_TAG, $"Timer ticked updating UI-LatestClientList", nameof(SearchLatestClientsTimer_TimerTick));

                await SharedAppUI.Current.NavigationService.ShowProgress("..", false, true, nameof(SearchLatestClientsTimer_TimerTick));
                latestSearchBar.Unfocus();
                await Task.Delay(10);
                await SetupLatestClientsList(latestSearchBar.Text);
                await SharedAppUI.Current.NavigationService.HideProgress(false, nameof(SearchLatestClientsTimer_TimerTick));
            });
        }

        /// <summary>
        /// Exceptions are logged and not rethrown to the cache's event.
        /// </summary>
        private async Task Cache_OnCacheSynchronizeCompleted()
        {
            Logger.Debug(DEBUG_TAG, "Core_CacheUpdated, page visibility is " + (IsVisible ? " Visible" : "Hidden"), nameof(Cache_OnCacheSynchronizeCompleted));
            Logger.Info(DEBUG_TAG, "Detected Cache update, reloading page...", nameof(Cache_OnCacheSynchronizeCompleted));

            try
            {
                // Clearing isClientsLoaded right before InitializePage makes it rebuild both lists
                // rather than only replace availableClients; while it is false, typing in the
                // search bars starts no timer.
                await PIUI.WaitUntilAppIsAwake(); isClientsLoaded = false;

                await InitializePage();
            }
            catch (Exception e)
            {
                Logger.Error("ClientsPage", $"Hidden Crash when updating Client-list after cache update. Ex: {e}", e, nameof(Cache_OnCacheSynchronizeCompleted));
            }
            finally
            {
                Logger.Info(DEBUG_TAG, "...reloading due to cache update completed.", nameof(Cache_OnCacheSynchronizeCompleted));
            }
        }

        /// <summary>
        /// Tab 0 only toggles visibility. Tab 1 first reloads the latest list with an empty filter
        /// and shows the tab after that request finishes, so the latest list is fetched again on
        /// every switch to it.
        /// </summary>
        private async Task SegmentControl_SelectedSegmentChanged(object sender, int tab)
        {
            if (tab == 0)
            {
                allTab.IsVisible = true;
                latestTab.IsVisible = false;
            }
            else if (tab == 1)
            {
                allTab.IsVisible = false;

                await SetupLatestClientsList(string.Empty);

                latestTab.IsVisible = true;
            }
        }

        #endregion
        #region AllTab

        private StackLayout CreateAllClientsTab()
        {
            StackLayout layout = SharedControls.GetStackLayout();
            layout.VerticalOptions = LayoutOptions.FillAndExpand;

            //Search Bar
            allSearchBar = new SharedUI.Controls.CustomSearchBar();
            allSearchBar.AutomationId = AutomationIds.PI.DigitalKeyManagement.ClientsListPage.SearchAllClientsBar;
            allSearchBar.HeightRequest = 40;
            allSearchBar.TextChanged += AllSearchBar_TextChanged;

            //List
            allClientList = new AutoLoadingListView<ClientStandardCell, ClientItem>(50);
            // SetupAllClientsList clears and refills this shared collection, and
            // AllClientList_Refreshing appends to it.
            allClientList.ItemsSource = clientToDisplay;
            allClientList.ItemTapped += ClientList_ItemTapped;
            allClientList.LoadMoreCommand = new Command(AllClientList_Refreshing);

            //Add
            layout.Children.Add(allSearchBar);
            layout.Children.Add(allClientList);

            return layout;
        }
 
        /// <summary>
        /// Appends the next page to the all list on a background task. Starting at
        /// CurrentClientOffset, it reads a page, filters it case-insensitively by the search text
        /// and advances the offset. A page whose filtered result is empty is skipped and the next
        /// one read, until something matches or no clients remain. Example: 75 clients, offset 50,
        /// no match among the last 25: the offset becomes 75, the page size drops to 0 and the loop
        /// ends with nothing added.
        /// </summary>
        private void AllClientList_Refreshing()
        {
            Task.Run(async () =>
            {
                // Release sits in the finally block below, so it runs even when the load throws.
                await LoadingClientsMutex.WaitAsync();
                try
                {

                // The refreshing flag and each new item go through the main thread because this
                // code runs on a pool thread.
                Device.BeginInvokeOnMainThread(() => allClientList.IsRefreshing = true);

                List<Client> searchedClients;
                do
                {    
                    searchedClients = availableClients.GetRange(CurrentClientOffset, NumberOfClientsToLoad);
                    if (!string.IsNullOrWhiteSpace(allSearchBar.Text))
                        searchedClients = searchedClients.FindAll(client => client.Fullname.ToLower().Contains(allSearchBar.Text.ToLower()));

                    CurrentClientOffset += NumberOfClientsToLoad;
                } while (searchedClients.Count == 0 && NumberOfClientsToLoad != 0);
                
              

                foreach (Client client in searchedClients)
                {
                    // Items are created one at a time, and each is posted to the UI as soon as it
                    // is ready.
                    var item = await ClientItem.CreateClientItem(client);

                    Device.BeginInvokeOnMainThread(() => { clientToDisplay.Add(item); });
                }

                }
                finally
                {
                    // Runs even when a load throws, so the spinner is cleared and the semaphore is
                    // freed for the next run.
                    Device.BeginInvokeOnMainThread(() => allClientList.IsRefreshing = false);

                    LoadingClientsMutex.Release();
                }
            }).ForgetOrThrow(nameof(AllClientList_Refreshing));
        }

        #endregion
        #region LatestTab

        private StackLayout CreateLatestClientsTab()
        {
            StackLayout layout = SharedControls.GetStackLayout();
            layout.VerticalOptions = LayoutOptions.FillAndExpand;

            //Search Bar
            latestSearchBar = new SharedUI.Controls.CustomSearchBar();
            latestSearchBar.AutomationId = AutomationIds.PI.DigitalKeyManagement.ClientsListPage.SearchLatestClientsBar;
            latestSearchBar.HeightRequest = 40;
            latestSearchBar.TextChanged += LatestSearchBar_TextChanged;


            //List
            latestClientList = new AutoLoadingListView<ClientStandardCell, ClientItem>(50);
            latestClientList.VerticalOptions = LayoutOptions.FillAndExpand;
            // Its ItemsSource is replaced by SetupLatestClientsList on every load.
            latestClientList.ItemTapped += ClientList_ItemTapped;

            //Add
            layout.Children.Add(latestSearchBar);
            layout.Children.Add(latestClientList);

            return layout;
        }
      
        #endregion
        /// <summary>
        /// Restarts the all list from the first client: it resets the offset, scrolls to the top,
        /// clears the collection, then loads one page with the same skip-empty-pages loop as
        /// AllClientList_Refreshing. Unlike that method it runs on the caller's thread and does not
        /// take the semaphore.
        /// </summary>
        private async Task SetupAllClientsList()
        {
            Logger.Info(DEBUG_TAG, "Loading All Client to List", nameof(SetupAllClientsList));

            CurrentClientOffset = 0;

            allClientList.ScrollTo(null, ScrollToPosition.Start, false);
            clientToDisplay.Clear();
            allClientList.ItemsSource = clientToDisplay;

            var searchedClients = new List<Client>();
            do
            {
                searchedClients = availableClients.GetRange(CurrentClientOffset, NumberOfClientsToLoad);

                if (!string.IsNullOrWhiteSpace(allSearchBar.Text))
                    searchedClients = searchedClients.FindAll(client => client.Fullname.ToLower().Contains(allSearchBar.Text.ToLower()));
                
                CurrentClientOffset += NumberOfClientsToLoad;
            } while (searchedClients.Count == 0 && NumberOfClientsToLoad != 0);
                
            foreach (Client client in searchedClients)
            {
                clientToDisplay.Add(await ClientItem.CreateClientItem(client));
            }

            Logger.Info(DEBUG_TAG, "Completed Loading All Client to List", nameof(SetupAllClientsList));
        }

        /// <summary>
        /// Asks the server for the last-visited clients that match filter; a null Clients in the
        /// response gives an empty list. The result is a new plain list assigned as ItemsSource, so
        /// it replaces the previous contents instead of merging with them.
        /// </summary>
        private async Task SetupLatestClientsList(string filter)
        {
            // The filter is logged through MaskWithStars rather than as plain text.
            Logger.Info(DEBUG_TAG,$"Loading Latest Clients with filter: {filter.MaskWithStars()}", nameof(SetupLatestClientsList));

            GetLastVisitedClientListRequest req = new GetLastVisitedClientListRequest
            {
                Token = await SharedAppUI.AppToken(false),
                ClientSearchFilter = filter
            };

            var result = await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<GetLastVisitedClientListRequest, GetClientConvenienceListResponse>(req);

            Logger.Debug(DEBUG_TAG, "No of clients: " + ((result.Clients != null) ? result.Clients.Count : 0), nameof(SetupLatestClientsList));

            List<ClientItem> searchedClients = new List<ClientItem>();

            if (result.Clients != null)
            {
                foreach (Client client in result.Clients)
                {
                    searchedClients.Add(await ClientItem.CreateClientItem(client));
                }
            }

            latestClientList.ItemsSource = searchedClients;

            Logger.Info(DEBUG_TAG, "Completed Loading Latest Clients, ItemSource assigned", nameof(SetupLatestClientsList));
        }

        #region Search_Fuctination

        /// <summary>
        /// Debounces the all search. The first change starts the timer, and each later change
        /// within SearchDelayMilliseconds stops and restarts it, so the search runs once typing
        /// pauses. Nothing happens before the first load completes.
        /// </summary>
        private void AllSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isClientsLoaded)
            {
                if (!searchAllClientsTimer.Enabled)
                {
                    Logger.Debug("ClientsPage", "Starting search timer", nameof(AllSearchBar_TextChanged));
                    searchAllClientsTimer.Start();
                }
                else
                {
                    Logger.Debug("ClientsPage", "Client search update, reseting timer.", nameof(AllSearchBar_TextChanged));
                    searchAllClientsTimer.Stop();
                    searchAllClientsTimer.Start();
                }
            }
        }

        /// <summary>
        /// Same debounce for the latest tab, driving its own timer.
        /// </summary>
        private void LatestSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isClientsLoaded)
            {
                if (!searchLatestClientsTimer.Enabled)
                {
                    Logger.Debug("ClientsPage", "Starting search timer", nameof(LatestSearchBar_TextChanged));
                    searchLatestClientsTimer.Start();
                }
                else
                {
                    Logger.Debug("ClientsPage", "Client search update, reseting timer.", nameof(LatestSearchBar_TextChanged));
                    searchLatestClientsTimer.Stop();
                    searchLatestClientsTimer.Start();
                }
            }
        }

        #endregion

        /// <summary>
        /// isLoadingPage drops taps that arrive while a client page is being prepared. The page is
        /// fully initialized before it is pushed, and the finally block hides progress and clears
        /// the flag even when initialization or navigation fails.
        /// </summary>
        private async void ClientList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!isLoadingPage)
            {
                isLoadingPage = true;
                try
                {
                await SharedAppUI.Current.NavigationService.ShowProgress(string.Empty, false, true,nameof(ClientList_ItemTapped));

                var item = (ClientItem)e.Item;

                SelectedClientPage selectedClientPage = new SelectedClientPage(item.Item, DeviceControlRestrictions.ShowEverything);

                // Re-raises the child page's lock result from this page, so subscribers here
                // receive it with this page as sender.
                selectedClientPage.LockControlCompleted += ((object page, string deviceControlled) =>
                {
                    LockControlCompleted?.Invoke(this, deviceControlled);
                });

                // A failure of the child page is reported as a failure of this page.
                selectedClientPage.PageFailed += ((object page, Exception exception) =>
                {
                    OnPageFailed(this, exception);
                });

                await selectedClientPage.InitializePage();

                await SharedAppUI.Current.NavigationService.PushAsync(selectedClientPage);
                }
                finally
                {
                    await SharedAppUI.Current.NavigationService.HideProgress(false,nameof(ClientList_ItemTapped));

                    isLoadingPage = false;
                }
            }
        }

        #region AbstractBasePageImplementation

        /// <summary>
        /// Always fetches the full client list and replaces availableClients, but rebuilds the
        /// lists only while isClientsLoaded is false; later calls only swap the data that paging
        /// reads from.
        /// </summary>
        public override async Task InitializePage()
        {
			
			var req = new GetClientsRequest();
            req.Token = await PIUI.AppToken();
            var response = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsRequest, GetClientsResponse>(req);
            availableClients = response.Clients;
            if (!isClientsLoaded)
            {
                await SetupAllClientsList();

                // On this load the latest list is filtered by the all tab's search text.
                await SetupLatestClientsList(allSearchBar.Text);

                isClientsLoaded = true;
            }
        }

        public override void CleanUpPage()
        {
            // Without this the shared cache would keep a reference to this page through the
            // handler and go on reloading it after cleanup.
            DalviDexSharedUI.AbstractDalviDexSharedUI.Core.AssistedLivingManager.Cache.OnCacheSynchronizeCompleted -= Cache_OnCacheSynchronizeCompleted;

            base.CleanUpPage();
        }

        #endregion
    }
}
