/*
 * Base for the app's content pages. The constructor registers for push and pop notifications on
 * the flyout's detail navigation page, sets up the navigation bar and an optional NFC toolbar
 * button, and installs TopLayout as the content. When that navigation page reports that this page
 * was pushed or popped, the matching handler unsubscribes itself and calls the PagePushed or
 * PagePopped hook once. Each OnAppearing signals OnPageAppearing and applies the configured
 * back-button setting. Dispose detaches the NFC binding and both handlers, then calls the
 * subclass's CleanUpPage.
 */
namespace SharedUI.Pages
{
    using Controls;
    using SharedCore;
    using SharedCore.Helpers;
    using SharedCore.Logging;
    using SharedResources;
    using SharedResources.AutomationIds;
    using SharedResources.Styles;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using NavigationPage = Xamarin.Forms.NavigationPage;
    using Page = Xamarin.Forms.Page;

#pragma warning disable SA1402 // File may only contain a single class
    public abstract class AbstractRenritoPage : CustomPage, IPageLifetime, IDisposable
    {
        private const string DEBUG_TAG = nameof(AbstractRenritoPage);

        private readonly bool allowBackButton;

        private BindableToolbarItem nfcScanToolbarItem = null;

        private string pageTitle = string.Empty;

        private bool backButtonEnabled;

        protected AbstractRenritoPage(bool enableBackButton = true, bool enableNavigationBar = true)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // Without a flyout or detail page at construction time, this page never gets push or
            // pop callbacks.
            CustomNavigationPage navPage = SharedAppUI.Current.FlyoutPage?.Detail;
            if (navPage != null)
            {
                navPage.Popped += this.AbstractRenritoPage_Popped;
                navPage.Pushed += this.AbstractRenritoPage_Pushed;
            }

            this.AllowNavigationBar = enableNavigationBar;
            this.allowBackButton = enableBackButton;
            // The back button stays hidden, and hardware back stays blocked, until OnAppearing, so
            // a page cannot be left backwards before it first appears.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, this.AllowNavigationBar);
            NavigationPage.SetBackButtonTitle(this, SharedResources.Resources.SharedResource.TextNavigationBack);
            this.BackgroundColor = SharedStyles.BackgroundGrayColor;
            // SetNfcIcon calls the virtual PageSupportNfc, so an override runs before the derived
            // constructor body and must not depend on fields set there.
            this.SetNfcIcon();

            this.TopLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            this.Content = this.TopLayout;
        }

        public abstract Task InitializePage();

        public abstract void CleanUpPage();

        /// <summary>
        /// Set on every OnAppearing. As an AutoResetEvent it lets one waiting thread through per
        /// signal, and a signal with no waiter stays set until the next wait.
        /// </summary>
        public AutoResetEvent OnPageAppearing { get; private set; } = new AutoResetEvent(false);

        public StackLayout TopLayout { get; } = SharedControls.GetMainLayout();

        public bool AllowNavigationBar { get; protected set; }

        public string PageTitle
        {
            get
            {
                return this.pageTitle;
            }

            set
            {
                // Kept in step with Title because RenritoCustomTabbedPage copies PageTitle to its
                // own title when this tab is selected.
                this.pageTitle = value;
                this.Title = value;
            }
        }

        public virtual bool PageSupportNfc()
        {
            return true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Clearing the binding context and the binding stops the item from following
            // NfcManager's visibility property.
            if (this.nfcScanToolbarItem != null)
            {
                // Remove bindings
                this.nfcScanToolbarItem.BindingContext = null;
                this.nfcScanToolbarItem.RemoveBinding(BindableToolbarItem.IsVisibleProperty);
                this.nfcScanToolbarItem = null;
            }

            CustomNavigationPage navPage = SharedAppUI.Current.FlyoutPage?.Detail;
            if (navPage != null)
            {
                // Removing a handler that the push or pop handler already removed is a no-op.
                navPage.Popped -= this.AbstractRenritoPage_Popped;
                navPage.Pushed -= this.AbstractRenritoPage_Pushed;
            }

            this.CleanUpPage();
        }

        public virtual Task PagePushed()
        {
            return Task.CompletedTask;
        }

        public virtual void PagePopped()
        {
        }

        public virtual void ForceAppearing()
        {
        }

        public virtual void ForceDisappearing()
        {
            // Calls the inherited OnDisappearing directly; RenritoCustomTabbedPage calls this for
            // each child tab when it disappears itself.
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.OnPageAppearing.Set();
            this.backButtonEnabled = this.allowBackButton;
            NavigationPage.SetHasBackButton(this, this.allowBackButton);
        }

        protected RenritoCustomTabbedPage ParentTabbedPage
        {
            get
            {
                // A tab page's Parent is its tabbed page. Otherwise the first
                // RenritoCustomTabbedPage in the navigation stack is used, and null is returned if
                // there is none.
                if (this.Parent is RenritoCustomTabbedPage)
                {
                    return this.Parent as RenritoCustomTabbedPage;
                }

                // Search the navigation stack for the parent page
                foreach (Page p in SharedAppUI.Current.NavigationService.NavigationStack)
                {
                    if (p is RenritoCustomTabbedPage)
                    {
                        return p as RenritoCustomTabbedPage;
                    }
                }

                return null;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.backButtonEnabled)
            {
                Logger.Info(DEBUG_TAG, "User moving back from " + this.GetType().Name);
                // Returning false lets the navigation page pop this page, while true consumes the
                // press.
                return false;
            }

            Logger.Info(DEBUG_TAG, "User tried to move back from " + this.GetType().Name + " while back navigation is disabled, aborting...");

            return true;
        }

        private void SetNfcIcon()
        {
            // The button is created only when the page has a navigation bar, an NFC manager exists
            // and is available, the manager cannot scan in the background by itself, and the page
            // opts in.
            if (NavigationPage.GetHasNavigationBar(this) &&
                SharedAppUI.Core.NfcManager != null &&
                !SharedAppUI.Core.NfcManager.SupportsBackgroundNFCScan &&
                SharedAppUI.Core.NfcManager.IsAvailable &&
                this.PageSupportNfc())
            {
                // The item starts hidden, and the binding below shows it whenever
                // NfcManager.IsBackgroundNFCScanActivated is true.
                this.nfcScanToolbarItem = new BindableToolbarItem()
                {
                    AutomationId = AutomationIds.Shared.AbstractRenritoPage.NFCScanIcon,
                    Text = AutomationIds.Shared.AbstractRenritoPage.NFCScanIcon,
                    Order = ToolbarItemOrder.Primary,
                    IsVisible = false,
                };
                this.nfcScanToolbarItem.Parent = this;
                // A tap starts NfcIconTapped without awaiting it, and does nothing when there is
                // no current app UI.
                this.nfcScanToolbarItem.Command = new Command(() => SharedAppUI.Current?.NfcIconTapped().ForgetOrThrow($"{nameof(this.SetNfcIcon)}"));
                this.nfcScanToolbarItem.BindingContext = SharedAppUI.Core.NfcManager;
                this.nfcScanToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, nameof(SharedAppUI.Core.NfcManager.IsBackgroundNFCScanActivated));
                this.nfcScanToolbarItem.IconImageSource = SharedControls.LoadIconAsSource("\uE904", SharedStyles.NavigationBarContentColor, 24);
            }
        }

        private void AbstractRenritoPage_Pushed(object sender, NavigationEventArgs e)
        {
            if (e.Page == this)
            {
                // Unsubscribing here makes PagePushed run once, on this page's own push; pushes of
                // other pages are ignored.
                SharedAppUI.Current.FlyoutPage.Detail.Pushed -= this.AbstractRenritoPage_Pushed;

                Logger.Debug(DEBUG_TAG, $"Page {e.Page} as been pushed!");

                this.PagePushed();
            }
        }

        private void AbstractRenritoPage_Popped(object sender, NavigationEventArgs e)
        {
            if (e.Page == this)
            {
                // Pops work the same way, so PagePopped runs at most once.
                SharedAppUI.Current.FlyoutPage.Detail.Popped -= this.AbstractRenritoPage_Popped;

                Logger.Debug(DEBUG_TAG, $"Page {e.Page} as been popped!");

                this.PagePopped();
            }
        }
    }
#pragma warning restore SA1402 // File may only contain a single class
}
