using System;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedUI;
using SharedUI.Pages;

namespace DalviDexPIUI.Pages
{
    /// <summary>
    /// The abstract class for DalviDex PI page
    /// </summary>
    public abstract class AbstractDalviDexPIBasePage : AbstractRenritoPage
    {
        private const string DEBUG_TAG = "AbstractDalviDexPIBasePage";

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractDalviDexPIBasePage"/> class.
        /// </summary>
        /// <param name="enableBackButton">If true, then enable the back button in the navigation bar</param>
        /// <param name="enableNavigationBar">Should a navigation bar be displayed</param>
        public AbstractDalviDexPIBasePage(bool enableBackButton = true, bool enableNavigationBar = true)
            : base(enableBackButton, enableNavigationBar)
        {
        }

        /// <summary>
        /// Event for when a page was cancelled by the user
        /// </summary>
        public event EventHandler PageCancelled;

        /// <summary>
        /// Event for when a page failed
        /// </summary>
        public event EventHandler<Exception> PageFailed;

        /// <summary>
        /// Event for when the page has been cancelled.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="eventArgs">The event args</param>
        protected void OnPageCancelled(object sender, EventArgs eventArgs)
        {
            this.PageCancelled?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Event for whhen a page has failed.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="exception">The exception that occurred</param>
        protected void OnPageFailed(object sender, Exception exception)
        {
            this.PageFailed?.Invoke(sender, exception);
        }

        /// <inheritdoc/>
        protected override bool OnBackButtonPressed()
        {
            // While any popup is shown the back press is consumed, so neither navigation nor
            // PageCancelled happens.
            if (SharedAppUI.Current.NavigationService.PopupStack.Any())     // Disable back button when a popup page is shown
            {
                Logger.Info(DEBUG_TAG, $"User tried to move back from {this.GetType().Name} while popups are visible, not allowed, aborting...");
                return true;
            }

            Logger.Info(DEBUG_TAG, $"Moving back from {this.GetType().Name} due to user intraction");

            // PageCancelled is raised before the base handling runs, so listeners hear of it even
            // if the base navigates away.
            this.OnPageCancelled(this, new EventArgs());

            // The base decides whether the back press is consumed.
            return base.OnBackButtonPressed();
        }

        /// <inheritdoc/>
        public override void CleanUpPage()
        {
            // Intentionally left empty
        }

        /// <inheritdoc/>
        public override Task InitializePage()
        {
            // Intentionally left empty
            return Task.CompletedTask;
        }
    }
}
