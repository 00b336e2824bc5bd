/*
 * Builds a Xamarin.Forms page with a search button above a list of lock search results taken from
 * the injected view model. A search starts each time the page appears and again on every button
 * tap, both through the view model's SearchLocksCommand. Failures the view model reports through
 * PageFailed are passed to the page's OnPageFailed handler.
 */
using SharedCore.Logging;
using SharedResources;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Controls.InformationSegments;
using System.Threading.Tasks;
using DalviDexSharedUI.Appearance;
using DalviDexSharedUI.CustomControls;
using DalviDexSharedUI.CustomControls.BindingConverters;
using DalviDexPIUI.Viewmodels;
using Xamarin.Forms;

namespace DalviDexPIUI.Pages
{
    //The search device page has logic build in that will lead the user trough a list of devices that might allow to unlock a door
    public class SearchDevicePage : AbstractDalviDexPIBasePage
    {
        /// <summary>
        /// The single view model that supplies both the search command and the result list.
        /// </summary>
        public LockSearchViewModel LockSearchViewModel { get; }

        private const string DEBUG_TAG = "SearchDevicePage";

        public SearchDevicePage(LockSearchViewModel lockSearchViewModel) : base(false, true)
        {
            LockSearchViewModel = lockSearchViewModel;
            // The lambda passes the sender and exception through unchanged.
            LockSearchViewModel.PageFailed +=
                (sender, exception) => OnPageFailed(sender, exception);

            PageTitle = SharedResource.TextSearchDevicePageTitle;
            IconImageSource = SharedControls.LoadIconAsSource("\uE91E", SharedStyles.RenritoBlue, 24);

            AutomationId = AutomationIds.PI.DigitalKeyManagement.SearchDevicePage.PageId;

            var searchButton = new RenritoImageButton(
                text: SharedResource.TextStartSearch,
                actionData: "",
                color: SharedStyles.RenritoBlue,
                imageSource: SharedControls.LoadImageSource(DalviDexSharedImages.SearchLocks),
                imageSize: 72,
                buttonHeight: 0)
            {
                AutomationId = AutomationIds.PI.DigitalKeyManagement.SearchDevicePage.SearchDevicesButton
            };

            searchButton.Margin = new Thickness(16, 8);

            // The command is executed with no parameter, the same call that OnAppearing makes.
            searchButton.Clicked += (sender, data) => LockSearchViewModel.SearchLocksCommand.Execute(null);

            // ItemsSource holds the SearchResult object set here. New results show only if the
            // view model changes that same collection in place and raises change notifications.
            var collectionView = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemsSource = LockSearchViewModel.SearchResult,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Each template instance binds against its own item, so every item must expose
                    // ShowBatteryStatus, BatteryStatus, TestAutomationId and DisplayName.
                    var batteryImage = SharedControls.LoadIconAsImage("\uE90C", SharedStyles.TomatoRed, 24);
                    batteryImage.SetBinding(
                        VisualElement.IsVisibleProperty,
                        new Binding("ShowBatteryStatus"));

                    // The converter turns the item's BatteryStatus into the icon image, drawn in
                    // TomatoRed.
                    batteryImage.SetBinding(
                        Image.SourceProperty,
                        new Binding("BatteryStatus",
                            converter: new BatteryStatusImageConverter(SharedStyles.TomatoRed)));

                    // The segment starts with empty text, which the DisplayName binding below
                    // replaces.
                    var infoSegment = new InformationSegmentWithMultipleIcons(string.Empty,
                        batteryImage);

                    infoSegment.SetBinding(
                        AutomationIdProperty,
                        "TestAutomationId");

                    infoSegment.Information.SetBinding(
                        Label.TextProperty,
                        "DisplayName");

                    return infoSegment;
                }),
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 }
            };

            // The order of adding puts the button before the list among TopLayout's children.
            TopLayout.Children.Add(searchButton);
            TopLayout.Children.Add(collectionView);
        }

        public override Task InitializePage()
        {
            Logger.Info(DEBUG_TAG, "Page is initializing");
            // Only logging happens here, so the first search is started by OnAppearing.
            return Task.CompletedTask;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The search runs again on every appearance, including on returning to the page.
            LockSearchViewModel.SearchLocksCommand.Execute(null);
        }
    }
}
