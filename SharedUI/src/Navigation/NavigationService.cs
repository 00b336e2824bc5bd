/*
 * Wraps Xamarin.Forms page navigation and Rg.Plugins.Popup popups behind one service, and runs one
 * shared loading-progress popup on top of them. Calls that replace, remove, insert or reset pages
 * are serialized through navigationMutex, and most of them then wait up to five seconds on the
 * target page's OnPageAppearing handle. Progress is counted by caller name: each ShowProgress
 * pushes onto ProgressCallers, and HideProgress removes the dialog only when its pop leaves that
 * stack empty. Alerts, questions and blocking popups pause the progress dialog by taking it off
 * the popup stack, and resume it by pushing the same instance back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedResources.Resources;
using SharedUI.Popup;
using SharedUI.PopUp;
using SharedUI.Pages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;
using VisualElement = Xamarin.Forms.VisualElement;


namespace SharedUI.Navigation
{
    public class NavigationService : INavigationService
    {
        const string DEBUG_TAG = nameof(NavigationService);

        /// <summary>
        /// Tracks whether the current progress dialog has a cancel button, so SetProgressMessage
        /// only rewires the button when the requested state differs from this one.
        /// </summary>
        bool currentlyShowingProgressCancelButton;
        /// <summary>
        /// UTC time of the last ResumeProgress. Before any resume it holds DateTime.MinValue, so
        /// HideProgress sees a huge delta and skips its one-second finalizing delay.
        /// </summary>
        DateTime lastestResume;
        /// <summary>
        /// When set, replaces the flyout detail navigation as the target of every navigation call
        /// in this class; setting it back to null restores the default.
        /// </summary>
        INavigation customNavigation;

        public event INavigationService.ProgressCanceledDelegate ProgressCanceled;

        /// <summary>
        /// The single progress popup shared by all ShowProgress callers. It stays assigned while
        /// paused, which is how ResumeProgress knows there is something to push back.
        /// </summary>
        LoadingProgressPopupPage OngoingProgressDialog { get; set; }

		/// <summary>
		/// Taken by both SetRootPage overloads, ReplacePage, PopPage, PopToPage and
		/// InsertPageAfter. SemaphoreSlim is not reentrant, so code holding it must not call
		/// another of these methods or it will wait on itself.
		/// </summary>
		readonly SemaphoreSlim navigationMutex = new SemaphoreSlim(1);
        /// <summary>
        /// Only HideProgress takes this, so concurrent hide calls pop ProgressCallers and remove
        /// the dialog one at a time.
        /// </summary>
        readonly SemaphoreSlim progressMutex = new SemaphoreSlim(1);

        /// <summary>
        /// One entry per ShowProgress call, holding the calling member name supplied by
        /// CallerMemberName. Example: A shows, B shows, B hides leaves [A] so the dialog stays; A
        /// hides empties it and the dialog is removed.
        /// </summary>
        public Stack<string> ProgressCallers { get; } = new Stack<string>();

        /// <summary>
        /// Hooks the singleton popup navigation so every pushed popup is logged and every popped
        /// popup that implements IDisposable is disposed.
        /// </summary>
        public NavigationService()
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.Pushed += PopupPage_Pushed;
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.Popped += PopupPage_Popped;
        }

        #region INavigationService implementation

        /// <summary>
        /// Every stack query and page operation in this class goes through this getter, so after
        /// the iOS branch of SetRootPageInternal replaces the flyout Detail, later calls reach the
        /// new navigation page automatically.
        /// </summary>
        public INavigation Navigation
        {
            get
            {
                if (customNavigation != null) { return customNavigation; }
                return SharedAppUI.Current.FlyoutPage.Detail.Navigation;
            }
            set { customNavigation = value; }
        }
        IPopupNavigation PopupNavigation => Rg.Plugins.Popup.Services.PopupNavigation.Instance;


        public IReadOnlyList<Page> NavigationStack => Navigation.NavigationStack;
        public IReadOnlyList<Page> ModalStack => Navigation.ModalStack;
        public IReadOnlyList<PopupPage> PopupStack => PopupNavigation.PopupStack;
        public Page CurrentPage => NavigationStack.LastOrDefault();
        /// <summary>
        /// Returns null when the stack is empty or no page matches; a tabbed page only counts when
        /// its selected tab is a Renrito page.
        /// </summary>
        public AbstractRenritoPage CurrentRenritoPage
        {
            get
            {
                if (NavigationStack.Any())
                {
                    // Picks the last page that is either a Renrito page or a tabbed page whose
                    // current tab is one. For a tabbed page, that tab is returned.
                    var page = NavigationStack
                        .AsEnumerable()
                        .LastOrDefault(x => x is AbstractRenritoPage ||
                                            x is TabbedPage tabbedPage &&
                                            tabbedPage.CurrentPage is AbstractRenritoPage);
                    if (page is AbstractRenritoPage absPage)
                    {
                        return absPage;
                    }

                    if (page is TabbedPage tabbedPage && tabbedPage.CurrentPage is AbstractRenritoPage tabPage)
                    {
                        return tabPage;
                    }
                }

                return null;
            }
        }


        public Task PushAsync(Page page)
        {
            Logger.Info(DEBUG_TAG, $"Pushing page: {page}");
            return Navigation.PushAsync(page);
        }

        public Task PopToRootAsync()
        {
            Logger.Info(DEBUG_TAG, "Popping to root");
            return Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Closes the flyout menu before presenting the modal page.
        /// </summary>
        public Task PushModalAsync(Page page)
        {
            Logger.Info(DEBUG_TAG, $"Pushing modal page: {page}");
            SharedAppUI.Current.FlyoutPage.IsPresented = false;
            return Navigation.PushModalAsync(page);
        }
        public Task PushModalAsync(Page page, bool animated)
        {
            Logger.Info(DEBUG_TAG, $"Pushing modal page: {page}");
            SharedAppUI.Current.FlyoutPage.IsPresented = false;
            return Navigation.PushModalAsync(page, animated);
        }

        public Task<Page> PopModalAsync()
        {
            Logger.Info(DEBUG_TAG, "Popping modal");
            return Navigation.PopModalAsync();
        }

        #region RenritoCustomTabbedPage
        /// <summary>
        /// Looks for the first custom tabbed page from the bottom of the stack. Without one,
        /// newPage becomes the new root instead, which goes through SetRootPage and therefore takes
        /// navigationMutex.
        /// </summary>
        public Task ExchangeTabPage(AbstractRenritoPage oldPage, AbstractRenritoPage newPage)
        {
            if (Navigation.NavigationStack.FirstOrDefault(x => x is RenritoCustomTabbedPage) is RenritoCustomTabbedPage renritoCustomTabbedPageStack)
            {
                renritoCustomTabbedPageStack.ExchangePage(oldPage, newPage);
            }
            else
            {
                return SetRootPage(newPage);
            }

            return Task.CompletedTask;
        }

        public Task ExchangeTabPage(int oldPageIndex, AbstractRenritoPage newPage)
        {
            if (Navigation.NavigationStack.FirstOrDefault(x => x is RenritoCustomTabbedPage) is RenritoCustomTabbedPage renritoCustomTabbedPageStack)
            {
                renritoCustomTabbedPageStack.ExchangePage(oldPageIndex, newPage);
            }
            else
            {
                return SetRootPage(newPage);
            }

            return Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// Holds navigationMutex for the whole reset including the appearing wait, so other
        /// serialized navigation calls queue for up to five seconds behind it.
        /// </summary>
        public async Task SetRootPage(AbstractRenritoPage newRootPage)
        {
            // Wait for mutex release
            await navigationMutex.WaitAsync();

            try
            {
                await SetRootPageInternal(Navigation, newRootPage);

                // The wait runs on a thread-pool thread so the UI thread stays free to raise
                // OnAppearing. WaitOne returns false after five seconds without a signal; that
                // case is only logged and tracked, and the method still completes normally.
                if (!await Task.Run(() => newRootPage.OnPageAppearing.WaitOne(TimeSpan.FromSeconds(5))))
                {
                    Logger.Warn(DEBUG_TAG, $"SetRootPage with {newRootPage} timed out while waiting for OnAppearing!");
                    SharedAppUI.Core.Analytics.TrackEvent(
                        "OnAppearing navigation timed out!",
                        new Dictionary<string, string> { { nameof(Page), newRootPage.ToString() } });
                }
            }
            finally
            {
                navigationMutex.Release();
            }
        }

        public async Task SetRootPage(RenritoCustomTabbedPage newRootPage)
        {
            // Wait for mutex release
            await navigationMutex.WaitAsync();

            try
            {
                await SetRootPageInternal(Navigation, newRootPage);

                if (!await Task.Run(() => newRootPage.OnPageAppearing.WaitOne(TimeSpan.FromSeconds(5))))
                {
                    Logger.Warn(DEBUG_TAG, $"SetRootPage with {newRootPage} timed out while waiting for OnAppearing!");
                    SharedAppUI.Core.Analytics.TrackEvent(
                        "OnAppearing navigation timed out!",
                        new Dictionary<string, string> { { nameof(Page), newRootPage.ToString() } });
                }
            }
            finally
            {
                navigationMutex.Release();
            }
        }

        /// <summary>
        /// Inserting the new page directly below the old one and then removing the old one means
        /// the new page is revealed in place without changing any other page's position. Example:
        /// [A, Old, C] becomes [A, New, Old, C] and then [A, New, C].
        /// </summary>
        public async Task ReplacePage(AbstractRenritoPage newPage, Page oldPage)
        {
            await navigationMutex.WaitAsync();
            try
            {
                Logger.Info(DEBUG_TAG, $"Trying to replace {oldPage} with {newPage}...");
                // check if old page is in stack
                if (Navigation.NavigationStack.Contains(oldPage))
                {
                    Navigation.InsertPageBefore(newPage, oldPage);
                    await PopPageInternal(Navigation, oldPage);
                    if (!await Task.Run(() => newPage.OnPageAppearing.WaitOne(TimeSpan.FromSeconds(5))))
                    {
                        Logger.Warn(DEBUG_TAG, $"ReplacePage with new {newPage} and old {oldPage} timed out while waiting for OnAppearing!");
                        SharedAppUI.Core.Analytics.TrackEvent(
                            "OnAppearing navigation timed out!",
                            new Dictionary<string, string> { { nameof(Page), newPage.ToString() } });
                    }
                    Logger.Info(DEBUG_TAG, $"Successfully replaced {oldPage} with {newPage}!");
                    return;
                }
                else
                {
                    // When oldPage is absent the new page is simply pushed with animation, and no
                    // appearing wait is done on this path.
                    Logger.Info(DEBUG_TAG, $"{oldPage} was not in stack, pushing {newPage} instead...");
                    await Navigation.PushAsync(newPage, true);
                    return;
                }                

            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Error when trying to replace page. Ex: {ex}");
                throw;
            }
            finally
            {
                navigationMutex.Release();
            }
        }

        /// <summary>
        /// Delegates to PopPageInternal under navigationMutex; exceptions are logged and rethrown
        /// after the mutex is released by the finally block.
        /// </summary>
        public async Task PopPage(AbstractRenritoPage pageToRemove)
        {
            await navigationMutex.WaitAsync();
            try
            {
                await PopPageInternal(Navigation, pageToRemove);                
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Error when trying to pop. Ex: {ex}");
                throw;
            }
            finally
            {
                navigationMutex.Release();
            }
        }

        public async Task PopToPage(AbstractRenritoPage pageToPopTo)
        {
            await navigationMutex.WaitAsync();
            try
            {
                // Pops the top page one at a time until the target is on top. Example: [A, B, C,
                // D] with target B pops D then C. If the target is not on the stack, the condition
                // is false at once and nothing is popped.
                while (Navigation.NavigationStack.Contains(pageToPopTo) && Navigation.NavigationStack.LastOrDefault() != pageToPopTo)
                {
                    await PopPageInternal(Navigation, Navigation.NavigationStack.LastOrDefault());
                }
                if (!await Task.Run(() => pageToPopTo.OnPageAppearing.WaitOne(TimeSpan.FromSeconds(5))))
                {
                    Logger.Warn(DEBUG_TAG, $"PopToPage {pageToPopTo}timed out while waiting for OnAppearing!");
                    SharedAppUI.Core.Analytics.TrackEvent(
                        "OnAppearing navigation timed out!",
                        new Dictionary<string, string> { { nameof(Page), pageToPopTo.ToString() } });
                }

            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Error when trying to pop. Ex: {ex}");
                throw;
            }
            finally
            {
                navigationMutex.Release();
            }
        }

        /// <summary>
        /// Puts pageToInsert directly above targetPage. Example: stack [A, B, C] with target B
        /// gives index 1, count 3 is greater than 2, so the page is inserted before C giving [A, B,
        /// New, C]; with target C the count 3 is not greater than 3, so it is pushed instead.
        /// </summary>
        public async Task InsertPageAfter(AbstractRenritoPage pageToInsert, Page targetPage)
        {
            await navigationMutex.WaitAsync();
            try
            {
                var pageIndex = Navigation.NavigationStack.IndexOf(targetPage);
                if (Navigation.NavigationStack.Count <= pageIndex + 1)
                {
                    // PushAsync does not take navigationMutex, so calling it here while the mutex
                    // is held does not block.
                    await PushAsync(pageToInsert);
                    return;
                }
                Navigation.InsertPageBefore(pageToInsert, Navigation.NavigationStack[pageIndex + 1]);                
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Error when trying to pop. Ex: {ex}");
                throw;
            }
            finally
            {
                navigationMutex.Release();
            }
        }

        /// <summary>
        /// The caller is recorded before any early return, so every ShowProgress call, including
        /// one that only updates an existing dialog, needs a matching HideProgress before the
        /// dialog goes away.
        /// </summary>
        public async Task ShowProgress(string progressMessage, bool showCancel = false, bool updateWithCoreStatus = true, [CallerMemberName] string caller = "unknown")
        {
            try
            {
                if (ProgressCallers.Count > 0)
                {
                    Logger.Info(DEBUG_TAG, $"New caller : {caller}  - Ongoing callers {string.Concat(ProgressCallers.AsEnumerable().Select(o => o + "; "))}");
                }
                ProgressCallers.Push(caller);
                // A dialog that exists but is paused is not on the popup stack, so this check
                // fails and a fresh dialog replaces it in OngoingProgressDialog.
                if (OngoingProgressDialog != null && PopupStack.Contains(OngoingProgressDialog))
                {
                    Logger.Info(DEBUG_TAG, "Failed to show new ProgressBar due to already ongoing. Updating instead..");
                    SetProgressMessage(progressMessage, showCancel);
                    return;
                }

                if (updateWithCoreStatus)
                {
                    // Subscribed only when a new dialog is created; HideProgress unsubscribes once
                    // on each call.
                    SharedAppUI.Core.CoreStatusUpdate += SetProgressMessage;
                }

                OngoingProgressDialog = new LoadingProgressPopupPage(progressMessage);

                if (showCancel)
                {
                    currentlyShowingProgressCancelButton = true;
                    var cancel = SharedResource.ButtonCancel;

                    OngoingProgressDialog.CancelText = cancel;
                    // The handler reads ProgressCanceled when the button is pressed, not when it
                    // is created, so subscribers added after ShowProgress are still invoked;
                    // unlike SetProgressMessage, this path shows the button without checking for
                    // subscribers first.
                    OngoingProgressDialog.CancelAction = async () =>
                    {
                        if (ProgressCanceled != null)
                        {
                            await ProgressCanceled();
                        }
                        else
                        {
                            Logger.Warn(DEBUG_TAG, "ProgressCancelled event was null when trying to cancel progress! Aborting...");
                        }
                    };
                }

                await PushPopupAsync(OngoingProgressDialog);

                // Add a delay, so the dialog is shown before pushing more progress updates
                await Task.Delay(150);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Exception while showing progress. Ex: {ex}");
                throw;
            }
        }

        /// <summary>
        /// The title is updated even when the dialog is paused, but the cancel button is only
        /// changed while the dialog is on the popup stack and the requested state differs from the
        /// tracked one.
        /// </summary>
        public void SetProgressMessage(string newMessage, bool showCancel = false, int progress = -1)
        {
            if (OngoingProgressDialog == null)
            {
                Logger.Info(DEBUG_TAG, "Failed to set new progress message, no ProgressBar active");
                return;
            }

            UpdateProgressTitle(newMessage, progress);

            if (!PopupStack.Contains(OngoingProgressDialog))
            {
                return;
            }
            // Example: the button is shown and this call passes showCancel false, so the states
            // differ and the else branch below removes it; passing true again would return here
            // unchanged.
            if (showCancel == currentlyShowingProgressCancelButton)
            {
                return;
            }

            // With showCancel true but no ProgressCanceled subscribers, execution falls to the
            // else branch, so the button ends up hidden.
            if (showCancel && ProgressCanceled != null) // Check if event has subscribers, only show cancel if we can cancel
            {
                currentlyShowingProgressCancelButton = true;
                var cancel = SharedResource.ButtonCancel;

                OngoingProgressDialog.CancelText = cancel;
                OngoingProgressDialog.CancelAction = async () =>
                {
                    if (ProgressCanceled != null)
                    {
                        await ProgressCanceled();
                    }
                    else
                    {
                        Logger.Warn(DEBUG_TAG, "ProgressCancelled event was null when trying to cancel progress! Aborting...");
                    }
                };
            }
            else
            {
                currentlyShowingProgressCancelButton = false;
                OngoingProgressDialog.CancelAction = null;
                OngoingProgressDialog.CancelText = string.Empty;
            }
        }

        /// <summary>
        /// Counted counterpart of ShowProgress: each call pops one caller, and the dialog is only
        /// removed when no callers remain; the success popup below is shown after the mutex is
        /// released, even when the dialog stayed up for other callers.
        /// </summary>
        public async Task HideProgress(bool showSuccess = false, [CallerMemberName] string caller = "unknown")
        {
            try
            {
                await progressMutex.WaitAsync();
                SharedAppUI.Core.CoreStatusUpdate -= SetProgressMessage;
                if (ProgressCallers.TryPop(out var tmp))
                {
                    Logger.Debug(DEBUG_TAG, $"Popped ProgressCaller: {tmp}");
                }
                if (ProgressCallers.Count > 0)
                {
                    Logger.Info(DEBUG_TAG, $"{caller} Hiding progress not fulfilled during others wanting to show progress. Others: {string.Concat(ProgressCallers.AsEnumerable().Select(o => o + "; "))}");
                    return;
                }
                Logger.Info(DEBUG_TAG, $"{caller} Hiding progress");
                
                if (OngoingProgressDialog != null)
                {

                    var lastestResumeDelta = DateTime.UtcNow - lastestResume;

                    // If the dialog was resumed less than a second ago it is kept visible one more
                    // second with the finalizing message. Example: resumed 0.4 s ago gives a delta
                    // under one second, so the message is set and removal waits one second.
                    if (lastestResumeDelta < TimeSpan.FromSeconds(1))
                    {
                        SetProgressMessage(SharedResources.Resources.SharedResource.Finalizing);
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    if (PopupStack.Contains(OngoingProgressDialog))
                    {
                        await PopupNavigation.RemovePageAsync(OngoingProgressDialog, true);
                    }
               
                    // Cleared even when the dialog was paused and therefore not removed above, so
                    // a later ResumeProgress has nothing to push back.
                    OngoingProgressDialog = null;
                }
                // Removes every cancel subscriber, so each new progress session must subscribe to
                // ProgressCanceled again.
                ProgressCanceled = null;
                currentlyShowingProgressCancelButton = false;
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Exception while hiding progress. Ex {ex}");
                throw;
            }
            finally
            {
				progressMutex.Release();
			}

            if (showSuccess)
            {
                // Shows the success status popup and waits at most ten seconds for it to close; it
                // also pauses and resumes any remaining progress dialog around that wait.
                var successPage = new ShowStatusPopupPage(SharedResource.OperationSuccess, 3000);
                await PushPopupAndWaitForFinish(successPage, 10000);
            }
        }

        /// <summary>
        /// Takes the dialog off the popup stack without animation while keeping the instance in
        /// OngoingProgressDialog. The removal task is not awaited, so the dialog may still be
        /// leaving when this method returns.
        /// </summary>
        public void PauseProgress()
        {
            if (OngoingProgressDialog == null || !PopupStack.Contains(OngoingProgressDialog))
            {
                Logger.Info(DEBUG_TAG, "Failed to pause progress, no ProgressBar active");
                return;
            }

            PopupNavigation.RemovePageAsync(OngoingProgressDialog, false);
        }

        /// <summary>
        /// Only acts when a dialog exists and is currently off the popup stack; it records the
        /// resume time used by HideProgress and pushes the same instance back without animation,
        /// without awaiting it.
        /// </summary>
        public void ResumeProgress()
        {
            if (OngoingProgressDialog == null || PopupStack.Contains(OngoingProgressDialog))
            {
                Logger.Info(DEBUG_TAG, "Failed to resume progress, no ProgressBar to resume or it is already resumed");
                return;
            }

            lastestResume = DateTime.UtcNow;
            PopupNavigation.PushAsync(OngoingProgressDialog, false);
        }

        public Task PushPopupAsync(AbstractPopupPage page, bool animate = true)
        {
            Logger.Info(DEBUG_TAG, $"Pushing popup: {page}");
            return PopupNavigation.PushAsync(page, animate);
        }

        /// <summary>
        /// An empty action sheet is replaced by an alert on the current page, and that alert task
        /// is returned instead.
        /// </summary>
        public Task PushActionsheetAsync(ActionsheetPopupPage page, bool animate = true)
        {
            if (page.Count == 0)
            {
                Logger.Warn(DEBUG_TAG, "Tried pushing actionsheet with 0 options. No actionsheet for you, my friend!");
                return ShowAlert(CurrentPage, SharedResource.TextNoExtraOptions);
            }

            Logger.Info(DEBUG_TAG, $"Pushing actionsheet with options: {page}");
            return PopupNavigation.PushAsync(page, animate);
        }

        /// <summary>
        /// Pauses progress, pushes the sheet, and blocks a thread-pool thread until OnResult fires;
        /// there is no timeout, so the returned task completes only after the page reports a
        /// result. An empty sheet shows an alert and returns false.
        /// </summary>
        public async Task<bool> PushActionsheetAsync(ActionsheetQuestionPopupPage page, bool animate = true)
        {
            if (page.Count == 0)
            {
                Logger.Warn(DEBUG_TAG, "Tried pushing actionsheet with 0 options. No actionsheet for you, my friend!");
                await ShowAlert(CurrentPage, SharedResource.TextNoExtraOptions);
                return false;
            }

            PauseProgress();

            Logger.Info(DEBUG_TAG, $"Pushing actionsheet with options: {page}, and waiting for result");

            var resultAutoResetEvent = new AutoResetEvent(false);
            var result = false;
            // The handler writes the captured result before setting the event, so the read after
            // the wait sees the reported value.
            page.OnResult += (sender, e) =>
            {
                result = e;
                resultAutoResetEvent.Set();
            };

            await PopupNavigation.PushAsync(page, animate);

            await Task.Run(() => resultAutoResetEvent.WaitOne());
            ResumeProgress();

            return result;
        }

        public Task PopPopupAsync(bool animate = true)
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                Logger.Info(DEBUG_TAG, $"Popping popup: {PopupNavigation.PopupStack.LastOrDefault()}");
                return PopupNavigation.PopAsync(animate);
            }
            Logger.Info(DEBUG_TAG, "No popup popped due to empty stack");
            return Task.CompletedTask;
        }

        public Task PopAllPopupAsync(bool animate = true)
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                Logger.Info(DEBUG_TAG, "Popping all popups");
                return PopupNavigation.PopAllAsync(animate);
            }
            Logger.Info(DEBUG_TAG, "No popups popped due to empty stack");
            return Task.CompletedTask;
        }

        public Task RemovePopupPageAsync(AbstractPopupPage page, bool animate = true)
        {
            if (PopupNavigation.PopupStack.Contains(page))
            {
                Logger.Info(DEBUG_TAG, $"Removing popup: {page}");
                return PopupNavigation.RemovePageAsync(page, animate);
            }
            Logger.Info(DEBUG_TAG, "Popup not removed due to not in stack");
            return Task.CompletedTask;
        }

        /// <summary>
        /// waitTime is in milliseconds and -1 waits with no limit. Progress is paused only after
        /// the popup has been pushed, and resumed after it closes or the wait times out.
        /// </summary>
        public async Task PushPopupAndWaitForFinish(AbstractPopupPage abstractPopupPage, int waitTime = -1)
        {
            Logger.Info(DEBUG_TAG, $"Pushing popup: {abstractPopupPage}");

            await PopupNavigation.PushAsync(abstractPopupPage);

            PauseProgress();
            var result = await Task.Run(() =>
            {
                Logger.Debug(DEBUG_TAG, "Waiting for popup to close...");
                // WaitOne returns true when the popup signals that it was popped, so the negation
                // makes result true only on a timeout.
                return !abstractPopupPage.WaitForPageToPop.WaitOne(waitTime);
            });

            if (result)
            {
                Logger.Warn(DEBUG_TAG, "Waiting for popup timed out!");
            }

            ResumeProgress();
        }

        /// <summary>
        /// Picks a host page in a fixed order: the top modal, then the current navigation page,
        /// then the top popup. With none of these the toast is skipped.
        /// </summary>
        public Task ShowToast(string toastMessage)
        {
            if (ModalStack.Any())
            {
                return ModalStack.LastOrDefault().DisplayToastAsync(toastMessage, 3000);
            }
            if (NavigationStack.Any())
            {
                return CurrentPage.DisplayToastAsync(toastMessage, 3000);
            }
            if (PopupStack.Any())
            {
                return PopupStack.LastOrDefault().DisplayToastAsync(toastMessage, 3000);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Pauses progress while the alert is open and resumes it when the user closes it.
        /// </summary>
        public async Task ShowAlert(Page page, string message, string customTitle = null, string customButton = null)
        {
            PauseProgress();
            Logger.Info(DEBUG_TAG, "Displaying alert to user...");

            // For a popup page the alert goes on the top popup; if the popup stack is empty no
            // alert is shown and the method only resumes progress. Other pages use their
            // navigation stack top, then modal stack top, then the page itself.
            if (page is PopupPage)
            {
                if (PopupNavigation.PopupStack.Any())
                {
                    await ShowAlertInternal(
                        PopupNavigation.PopupStack.LastOrDefault(),
                        customTitle ?? SharedResource.TextInfo,
                        message,
                        customButton ?? SharedResource.ButtonClose);
                }
            }
            else if (page.Navigation.NavigationStack.Any())
            {
                await ShowAlertInternal(
                    page.Navigation.NavigationStack.LastOrDefault(),
                    customTitle ?? SharedResource.TextInfo,
                    message,
                    customButton ?? SharedResource.ButtonClose);
            }
            else if (page.Navigation.ModalStack.Any())
            {
                await ShowAlertInternal(
                    page.Navigation.ModalStack.LastOrDefault(),
                    customTitle ?? SharedResources.Resources.SharedResource.TextInfo,
                    message,
                    customButton ?? SharedResources.Resources.SharedResource.ButtonClose);
            }
            else
            {
                await ShowAlertInternal(
                    page,
                    customTitle ?? SharedResource.TextInfo,
                    message,
                    customButton ?? SharedResource.ButtonClose);
            }

            Logger.Info(DEBUG_TAG, "User closed alert...");
            ResumeProgress();
        }
        public async Task ShowAlert(string message, string customTitle = null, string customButton = null)
        {
            await ShowAlert(CurrentPage, message, customTitle, customButton);
        }

        public Task ShowErrorAlert(Page page, string message, string customTitle = null)
        {
            return ShowAlert(page, message, customTitle ?? SharedResource.TextError, SharedResource.ButtonClose);
        }

        public Task ShowErrorAlert(string message, string customTitle = null)
        {
            return ShowErrorAlert(CurrentPage, message, customTitle);
        }

        public Task ShowErrorAlert(Page page, Exception exception, string customTitle = null)
        {
            return ShowErrorAlert(page, GetProperExceptionMessage(exception), customTitle);
        }

        public Task ShowErrorAlert(Exception exception, string customTitle = null)
        {
            return ShowErrorAlert(CurrentPage, GetProperExceptionMessage(exception), customTitle);
        }

        /// <summary>
        /// Returns an empty string when the dialog closes without raising OnUserInputComplete; the
        /// yes and no arguments are not passed on to the dialog.
        /// </summary>
        public async Task<string> GetUserInput(string title, string message, string placeholder, string yes, string no, bool isCancelable = true,
            bool isPassword = false)
        {
            var response = string.Empty;

            var dialog = new UserInputPopupPage(title, message, placeholder, isCancelable, isPassword);
            dialog.OnUserInputComplete += (sender, enteredText) =>
            {
                response = enteredText;
            };

            await PushPopupAndWaitForFinish(dialog);
            return response;
        }

        /// <summary>
        /// Returns false without asking when the page has neither navigation nor modal pages. The
        /// navigation stack is tried before the modal stack.
        /// </summary>
        public async Task<bool> AskQuestion(Page page, string title, string question, string yes, string no)
        {
            PauseProgress();
            Logger.Info(DEBUG_TAG, "Asking user a question...");
            var response = false;

            if (page.Navigation.NavigationStack.Any())
            {
                response = await page.Navigation.NavigationStack.LastOrDefault().DisplayAlert(title, question, yes, no);
            }
            else if (page.Navigation.ModalStack.Any())
            {
                response = await page.Navigation.ModalStack.LastOrDefault().DisplayAlert(title, question, yes, no);
            }

            Logger.Info(DEBUG_TAG, $"User answered: {response}");
            ResumeProgress();
            return response;
        }

        /// <summary>
        /// Produces one line per page as full type name plus title for diagnostics; each tab of a
        /// tabbed page follows on its own line prefixed with an arrow.
        /// </summary>
        public string[] CollectNavigationStack()
        {
            var stackList = new List<string>();

            if (Navigation != null)
            {
                foreach (var page in Navigation.NavigationStack)
                {
                    if (page is TabbedPage tp)
                    {
                        stackList.Add($"{tp.GetType().FullName}  ({tp.Title})");
                        foreach (var child in tp.Children)
                        {
                            stackList.Add($" -> {child?.GetType().FullName}  ({child?.Title})");
                        }
                    }
                    else
                    {
                        stackList.Add($"{page?.GetType().FullName}  ({page?.Title})");
                    }
                }
            }

            return stackList.ToArray();
        }

        /// <summary>
        /// Disposes each popped popup that implements IDisposable.
        /// </summary>
        void PopupPage_Popped(object sender, PopupNavigationEventArgs e)
        {
            Logger.Info(DEBUG_TAG, $"PopupPage {e.Page.GetType()} has been popped, disposing...");
            if (e.Page is IDisposable disposablePage)
            {
                disposablePage.Dispose();
            }
        }

        void PopupPage_Pushed(object sender, PopupNavigationEventArgs e)
        {
            Logger.Info(DEBUG_TAG, $"PopupPage {e.Page.GetType()} has been pushed");
        }

        #region Private

        /// <summary>
        /// DisplayAlert must run on the main thread, so calls from other threads are marshalled
        /// there and the returned task completes when the alert is closed.
        /// </summary>
        Task ShowAlertInternal(Page page, string title, string message, string cancelButton)
        {
            if (!SharedEssentials.GetMainThread.IsMainThread)
            {
                return SharedEssentials.GetMainThread.InvokeOnMainThreadAsync(() => page.DisplayAlert(title, message, cancelButton));
            }
            return page.DisplayAlert(title, message, cancelButton);
        }

        /// <summary>
        /// The null check runs inside the main-thread callback because HideProgress may clear the
        /// dialog between queuing and running it. A progress of -1 leaves the current percentage as
        /// it is.
        /// </summary>
        void UpdateProgressTitle(string newMessage, int progress = -1)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (OngoingProgressDialog != null)
                {
                    OngoingProgressDialog.LoadingMessage = newMessage;
                    
                    if (progress != -1)
                    {
                        OngoingProgressDialog.PercentComplete = progress;
                    }
                }
            });
        }

        /// <summary>
        /// The top page is popped with the default animation; any other page is removed directly
        /// and disposed here if it implements IDisposable. A page not on the stack is only logged.
        /// </summary>
        async Task PopPageInternal(INavigation navigation, Page pageToRemove)
        {
            Logger.Info(DEBUG_TAG, $"Trying to pop {pageToRemove}...");
            if (navigation.NavigationStack.Contains(pageToRemove))
            {
                if (navigation.NavigationStack.Last() == pageToRemove)
                {
                    await navigation.PopAsync();
                }
                else
                {
                    navigation.RemovePage(pageToRemove);
                    (pageToRemove as IDisposable)?.Dispose();
                    Logger.Info(DEBUG_TAG, $"{pageToRemove} was not on top of stack, removed it instead");
                }
            }
            else
            {
                Logger.Info(DEBUG_TAG, $"{pageToRemove} did not exist in stack, doing nothing...");
            }
        }

        /// <summary>
        /// Page disposal and modal clearing run first, then the root is swapped. Progress state and
        /// popups are reset only after the non-iOS swap.
        /// </summary>
        async Task SetRootPageInternal(INavigation navigation, Page newRootPage)
        {
            // I will dispose xamarin pages before removing them
            DisposeNavigationStack(navigation);

            // Remove modals
            await ClearAndDisposeModalStack(navigation);

            #region Assign MainPage      
            // Android has a weird bug where the task bar gets the default color after setting CustomNavigationPage as root. Manually set this back after setting root
            // Implementation found here: https://stackoverflow.com/a/60648917
            var oldRoot = navigation.NavigationStack[0];

            // On iOS a new navigation page wrapping the root replaces the flyout Detail, and the
            // method returns here, so the progress and popup cleanup below does not run on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                SharedAppUI.Current.FlyoutPage.Detail = new CustomNavigationPage(newRootPage);
                return;
            }
            else
            {
                // Putting the new page below the old root makes it the bottom page, and popping to
                // root then removes everything above it. Example: [A, B, C] becomes [N, A, B, C]
                // and then [N].
                navigation.InsertPageBefore(newRootPage, oldRoot);
                await navigation.PopToRootAsync();
            }
            #endregion

            // Clearing the caller stack means outstanding HideProgress calls from before the reset
            // find no callers left.
            if (ProgressCallers.Any())
            {
                ProgressCallers.Clear();
            }

            // Make sure that progress is cleared in case of a force reload of pages
            if (OngoingProgressDialog != null && PopupStack.Contains(OngoingProgressDialog))
            {
                await PopupNavigation.RemovePageAsync(OngoingProgressDialog);
            }
            OngoingProgressDialog = null;

            await PopAllPopupAsync();
        }

        /// <summary>
        /// Walks the stack from top to bottom. For a custom tabbed page only its Renrito children
        /// are disposed; other pages that are not Renrito pages are only logged.
        /// </summary>
        void DisposeNavigationStack(INavigation navigation)
        {
            for (var i = navigation.NavigationStack.Count - 1; i >= 0; i--)
            {
                var page = navigation.NavigationStack[i];
                if (page is RenritoCustomTabbedPage tabbedPage)
                {
                    foreach (var child in tabbedPage.Children)
                    {
                        if (child is AbstractRenritoPage child_Abstract)
                        {
                            child_Abstract.Dispose();
                        }
                    }
                }
                else if (page is AbstractRenritoPage abstractRenritoPage)
                {
                    abstractRenritoPage.Dispose();
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, $"Unknown page-type {page} during Page-cleanup before setting new MainPage");
                }
            }
        }

        /// <summary>
        /// Disposes each modal before popping it without animation, repeating until the modal stack
        /// is empty.
        /// </summary>
        async Task ClearAndDisposeModalStack(INavigation navigation)
        {
            while (navigation.ModalStack.Count > 0)
            {
                var page = navigation.ModalStack.Last();
                (page as AbstractRenritoPage)?.Dispose();
                await navigation.PopModalAsync(false);
            }
        }

        /// <summary>
        /// Exceptions derived from AbstractException supply their own user-facing text; all others
        /// fall back to Message.
        /// </summary>
        string GetProperExceptionMessage(Exception exception)
        {
            if (exception is AbstractException definedException)
            {
                return definedException.ResolveErrorMessage();
            }
            return exception.Message;
        }
        #endregion
    }
        #endregion
}
