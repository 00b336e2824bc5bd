/*
 * Base for modal popups that share the page lifetime contract: subclasses supply async setup and
 * cleanup, disposal runs the cleanup and signals any thread waiting on WaitForPageToPop, and the
 * hardware back button never dismisses the popup.
 */
namespace SharedUI.Pages
{
    using Rg.Plugins.Popup.Pages;
    using SharedCore.Logging;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public abstract class AbstractPopupPage : PopupPage, IPageLifetime, IDisposable
    {
        protected AbstractPopupPage()
        {
            // Tapping outside the popup leaves it open, so it closes only through code.
            this.CloseWhenBackgroundIsClicked = false;
        }

        private const string DEBUG_TAG = nameof(AbstractPopupPage);

        public abstract Task InitializePage();

        public abstract void CleanUpPage();

        protected virtual void Dispose(bool disposing)
        {
            Logger.Info(DEBUG_TAG, "Disposing...");
            if (disposing)
            {
                // The event is signalled before CleanUpPage runs, so a waiting thread is released
                // even if the cleanup throws.
                WaitForPageToPop.Set();
                CleanUpPage();
            }
        }

        public readonly AutoResetEvent WaitForPageToPop = new AutoResetEvent(false);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override bool OnBackButtonPressed()
        {
            Logger.Info(DEBUG_TAG, "User tried to move back from " + this.GetType().Name + ", not allowed, aborting...");
            // Returning true marks the press as handled, so no navigation happens.
            return true;
        }
    }
}
