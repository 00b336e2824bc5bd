using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDexSharedUI.Models;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedUI.Navigation;
using SharedUI.ViewModels;
using TellaRen;
using Xamarin.Forms;

namespace DalviDexSharedUI.Viewmodels
{
    /// <summary>
    /// Searches for locks nearby. Each discovered lock goes to OnLockFound, which fills
    /// SearchResult; when the search has ended, and every found lock is handled, OnSearchCompleted
    /// gets null or the exception that ended it.
    /// </summary>
    public abstract class AbstractLockSearchViewModel : BaseViewModel<RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = "AbstractLockSearchViewModel";

        protected AbstractLockSearchViewModel(INavigationService navigation, RenritoPhoneCoreApi core, string token)
            : base(navigation, core, token)
        {
            SearchLocksCommand = new Command(() => SearchLocks().ForgetOrThrow(nameof(SearchLocksCommand)));
        }

        public ObservableCollection<RenritoMixedListItem> SearchResult { get; } = new ObservableCollection<RenritoMixedListItem>();

        /// <summary>
        /// Starts a new search; ignored while one is running.
        /// </summary>
        public ICommand SearchLocksCommand { get; }

        protected virtual Task OnSearchCompleted(Exception exception) => Task.CompletedTask;

        protected abstract Task OnLockFound(DiscoveredObjectEventArgs<Lock> e);

        protected abstract Task OnLockTapped(object parameter);

        private async Task SearchLocks()
        {
            if (IsBusy)
            {
                Logger.Info(DEBUG_TAG, "A lock search is already running");
                return;
            }

            IsBusy = true;
            SearchResult.Clear();

            // The list is bound to the page, so found locks are handled on the main thread.
            var handlings = new List<Task>();
            var request = new DiscoverLocksRequest { Token = coreToken };
            request.DiscoveredObject += (sender, e) =>
            {
                lock (handlings)
                {
                    handlings.Add(Device.InvokeOnMainThreadAsync(() => OnLockFound(e)));
                }
            };

            Exception exception = null;
            try
            {
                await core.ProcessRequest<DiscoverLocksRequest, DiscoverLocksResponse>(request);
                Task[] pending;
                lock (handlings)
                {
                    pending = handlings.ToArray();
                }
                await Task.WhenAll(pending);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Lock search failed: {ex}", ex);
                exception = ex;
            }

            IsBusy = false;
            await OnSearchCompleted(exception);
        }
    }
}
