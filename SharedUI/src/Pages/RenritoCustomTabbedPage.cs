namespace SharedUI.Pages
{
    using SharedResources.Styles;
    using System;
    using System.Threading;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using static SharedResources.AutomationIds.AutomationIds;

    /// <summary>
    /// Tabbed page whose title follows the selected AbstractRenritoPage tab, with swipe paging
    /// disabled on Android.
    /// </summary>
    public class RenritoCustomTabbedPage : CustomTabbedPage
    {
        public AutoResetEvent OnPageAppearing { get; private set; } = new AutoResetEvent(false);

        public RenritoCustomTabbedPage()
            : base()
        {
            NavigationPage.SetHasNavigationBar(this, true);

            // Registered after the base handler, so the icon swap runs before the title update.
            this.CurrentPageChanged += this.RenritoCustomTabbedPage_CurrentPageChanged;

            this.On<Xamarin.Forms.PlatformConfiguration.Android>()?.SetIsSwipePagingEnabled(false);

            this.AutomationId = Shared.RenritoCustomTabbedPage.Page;

            // Set TabBar background color
            this.BarBackgroundColor = SharedStyles.TabbarBackgroundColor;
            this.SelectedTabColor = SharedStyles.RenritoBlue;
            this.UnselectedTabColor = SharedStyles.PidgeonGray;
        }

        private void RenritoCustomTabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            Xamarin.Forms.TabbedPage page = (Xamarin.Forms.TabbedPage)sender;

            // after switching a tab, we switch the title of the tabbed page to match the one of the actual tab, i.e Login -> Login/Customer/Cash-In
            if (page.CurrentPage is AbstractRenritoPage currentPage)
            {
                page.Title = currentPage.PageTitle;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == "Android")
            {
                this.AndroidForceAppearing();
            }

            // Set after the Android forced appearance, so a waiter is released only once the
            // current tab has been told to appear.
            this.OnPageAppearing.Set();
        }

        // AUTOMATION-NOTE:
        // There is a known bug on Android, where some pages are
        // not firing 'OnAppearing()' on the first time (after app start).
        // It's even reproducible when using the app manually.
        //
        // This approach instructs the pages manually to appear,
        // which fixes the automation issue somehow.
        //
        private void AndroidForceAppearing()
        {
            AbstractRenritoPage abstractRenritoPage = this.CurrentPage as AbstractRenritoPage;
            abstractRenritoPage?.ForceAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            foreach (Page childPage in this.Children)
            {
                AbstractRenritoPage page = childPage as AbstractRenritoPage;
                page?.ForceDisappearing();
            }
        }

        /// <summary>
        /// Exchange inside the Children list an old page with a new one.
        /// If the old page is the one selected, as soon as it's replaced, the new one get selected and switched into.
        /// </summary>
        /// <param name="oldPage">Old page to be exchanged.</param>
        /// <param name="newPage">New page to be put in place of the old page.</param>
        public void ExchangePage(AbstractRenritoPage oldPage, AbstractRenritoPage newPage)
        {
            // Deferred to the main thread: the caller returns before the swap happens, and nothing
            // is done if oldPage is no longer a child.
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    bool isItemToBeRemoved = this.Children.Contains(oldPage);
                    if (isItemToBeRemoved)
                    {
                        int itemIndex = this.Children.IndexOf(oldPage);

                        // Disposed before removal; removing a tab child does not go through
                        // CustomNavigationPage, so nothing else disposes it.
                        oldPage.Dispose();

                        // add new page in place of the old one
                        this.Children.Insert(itemIndex, newPage);

                        // remove old page
                        this.Children.RemoveAt(itemIndex + 1);
                        // Always selects the new page, even if the old page was not the selected
                        // tab.
                        this.SelectedItem = this.Children[itemIndex];
                    }
                });
        }

        /// <summary>
        /// Exchange inside the Children list with a new one.
        /// If the old page is the one selected, as soon as it's replaced, the new one get selected and switched into.
        /// </summary>
        /// <param name="oldPageIndex">Old index list to be exchanged.</param>
        /// <param name="newPage">New page to be put in place of the old page.</param>
        public void ExchangePage(int oldPageIndex, AbstractRenritoPage newPage)
        {
            // Runs on the calling thread, unlike the overload above; an index out of range throws,
            // and a child that is not an AbstractRenritoPage is left in place.
            if (this.Children[oldPageIndex] is AbstractRenritoPage oldPage)
            {
                oldPage.Dispose();

                // remove old page
                this.Children.RemoveAt(oldPageIndex);

                // add new page in place of the old one
                this.Children.Insert(oldPageIndex, newPage);

                // set the new page
                this.SelectedItem = this.Children[oldPageIndex];
            }
        }
    }
}
