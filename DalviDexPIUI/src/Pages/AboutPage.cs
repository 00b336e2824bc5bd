/*
 * Builds a modal page that lists the core's information as header-and-value segments in a scroll
 * view, with the more technical values grouped in a collapsible dropdown. The constructor creates
 * the scroll view before building the layout, because both the layout and the dropdown event
 * handlers use it. When the dropdown expands or collapses, the handlers scroll the view so the
 * affected section stays on screen. The hardware back button is swallowed, so it never closes this
 * page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using SharedCore;
using SharedCore.Logging;
using SharedResources.Resources;
using SharedUI;
using SharedUI.Controls.InformationSegments;
using SharedUI.DropDownLists;
using SharedUI.Pages;
using SharedUI.ViewModels;
using TellaRen;
using TellaRen.Settings;
using DalviDexSharedUI;
using SharedResources.AutomationIds;

namespace DalviDexPIUI.Pages
{
    /// <summary>
    /// The class for the modal window showing information about the application.
    /// </summary>
    internal class AboutPage : AbstractRenritoModalPage
    {
        private const string DEBUG_TAG = "AboutPage";

        /// <summary>
        /// Shared by CreateLayout and both dropdown handlers. It must exist before CreateLayout
        /// runs, or that method would fail with a null reference.
        /// </summary>
        private readonly ScrollView scrollView;

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutPage"/> class.
        /// </summary>
        public AboutPage() : base(true, true)
        {
            this.PageTitle = SharedResource.TextAppInfoAbout;
            this.AutomationId = AutomationIds.PI.Shared.AboutPage.Page;
            this.scrollView = new ScrollView();
            this.CreateLayout();
        }

        /// <summary>
        /// Fires before the advanced rows collapse. It scrolls to the dropdown's parent, which
        /// CreateLayout makes the top layout, so the view returns to the top of the list rather
        /// than staying below content that is about to disappear.
        /// </summary>
        private async Task Dropdown_BeforeCollapsing(object sender, EventArgs e)
        {
            // Senders that are not a DropdownList are ignored, so the handler does nothing for
            // them.
            if (sender is DropdownList dropdown)
            {
                await this.scrollView.ScrollToAsync(dropdown.Parent, ScrollToPosition.Start, true);
            }
        }

        /// <summary>
        /// Fires after expanding and brings the dropdown header to the top of the view, so the rows
        /// that just appeared are visible beneath it.
        /// </summary>
        private async Task Dropdown_AfterExpanding(object sender, EventArgs e)
        {
            if (sender is DropdownList dropdown)
            {
                await this.scrollView.ScrollToAsync(dropdown, ScrollToPosition.Start, true);
            }
        }

        /// <inheritdoc/>
        public override Task InitializePage()
        {
            // Has nothing to load, because the layout is already built in the constructor; this
            // only logs and returns a completed task.
            Logger.Info(DEBUG_TAG, "Page is initializing");
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override void CleanUpPage()
        {
        }

        /// <inheritdoc/>
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the back button does not close this
            // modal.
            return true;
        }

        private void CreateLayout()
        {
            var topLayout = SharedControls.GetMainLayout();
            topLayout.Spacing = 1;

            // When CoreInfo is null, no segments are added, but the empty scroll view is still
            // placed on the page.
            if (AbstractDalviDexSharedUI.Core.CoreInfo != null)
            {
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutCustomer, AbstractDalviDexSharedUI.Core.CoreInfo.CustomerName, false));
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutIdentifier, AbstractDalviDexSharedUI.Core.CoreInfo.Identifier, false));
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutRegisteredPhonename, AbstractDalviDexSharedUI.Core.CoreInfo.RegisteredPhoneName, false));
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutRegisteredPhonenumber, AbstractDalviDexSharedUI.Core.CoreInfo.RegisteredPhoneNumber, false));
                // The organization row appears only after login and only for a non-empty value;
                // for example, a null or "" organization adds no row.
                if (AbstractDalviDexSharedUI.Core.CoreInfo.LoginCompleted && AbstractDalviDexSharedUI.Core.CoreInfo.Organization != null && AbstractDalviDexSharedUI.Core.CoreInfo.Organization.Length > 0)
                {
                    topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutOrganization, AbstractDalviDexSharedUI.Core.CoreInfo.Organization, false));
                }

                var infoSegmentAppVersion = new InformationSegmentWithHeader(SharedResource.TextAboutAppVersion, AbstractDalviDexSharedUI.Core.CoreInfo.AppVersion, false);
                topLayout.Children.Add(infoSegmentAppVersion);
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutInstalledFrom, AbstractDalviDexSharedUI.Core.CoreInfo.InstallerName, false));
                // These values are turned into text with their default ToString, with no explicit
                // format.
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutScreenlock, AbstractDalviDexSharedUI.Core.CoreInfo.ScreenLockTime.ToString(), false));
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutSyncTime, AbstractDalviDexSharedUI.Core.CoreInfo.LastDataSynchronizationTime.ToString(), false));
                topLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutAccessSyncTime, AbstractDalviDexSharedUI.Core.CoreInfo.LastAccessesSynchronizationTime.ToString(), false));

                var advancedLayout = SharedControls.GetStackLayout();
                advancedLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutCoreVersion, AbstractDalviDexSharedUI.Core.CoreInfo.CoreVersion, false));
                advancedLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutDeviceID, AbstractDalviDexSharedUI.Core.CoreInfo.DeviceId, false));
                // A null or empty Bluetooth address is shown as the generic unknown text instead
                // of a blank value.
                string bluetoothAddress = string.IsNullOrEmpty(AbstractDalviDexSharedUI.Core.CoreInfo.BluetoothAddress) ? SharedResource.TextGenericUnknown : AbstractDalviDexSharedUI.Core.CoreInfo.BluetoothAddress;
                advancedLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextBluetoothAddress, bluetoothAddress, false));
                advancedLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutCacheValidTo, AbstractDalviDexSharedUI.Core.CoreInfo.CacheExpirationDate.ToString(), false));
                advancedLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutLastKnownServerTime, AbstractDalviDexSharedUI.Core.CoreInfo.LastKnownServerTime, false));
                advancedLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutServerSoftware, AbstractDalviDexSharedUI.Core.CoreInfo.RenritoCareApplicationName, false));
                advancedLayout.Children.Add(new InformationSegmentWithHeader(SharedResource.TextAboutServerVersion, AbstractDalviDexSharedUI.Core.CoreInfo.RenritoCareApplicationVersion, false));

                // The advanced rows live only inside this dropdown, not directly in the top
                // layout.
                DropdownList dropdownAdvanced = new DropdownList(new DropDownTemplate(SharedResource.TextAboutAdvanced), advancedLayout, false);
                dropdownAdvanced.BeforeCollapsing += this.Dropdown_BeforeCollapsing;
                dropdownAdvanced.AfterExpanding += this.Dropdown_AfterExpanding;
                topLayout.Children.Add(dropdownAdvanced);
            }

            // The scroll view wraps the segment layout, and the base class's TopLayout then holds
            // the scroll view as the page content.
            this.scrollView.Content = topLayout;
            this.TopLayout.Children.Add(this.scrollView);
            this.Content = this.TopLayout;
        }
    }
}
