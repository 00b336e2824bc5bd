/*
 * Root of the identifiers shared across apps, holding one instance of each shared page, popup,
 * item and control. Each instance is created with the root and exposed read-only. Classes here
 * serve as bases: SharedFlyoutMenuPage, AboutPage and ActionsheetPopupPage are inherited by
 * app-specific pages, so a changed value reaches those subclasses too. SelectLockToManagePage
 * forwards its LockItem through AutomationIds.Shared.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class Shared
    {
        public AboutPage AboutPage { get; } = new AboutPage();
        public AbstractRenritoPage AbstractRenritoPage { get; } = new AbstractRenritoPage();
        public AbstractRenritoModalPage AbstractRenritoModalPage { get; } = new AbstractRenritoModalPage();
        public AbstractpopupPage AbstractpopupPage { get; } = new AbstractpopupPage();
        public CustomNavigationPage CustomNavigationPage { get; } = new CustomNavigationPage();
        public CustomPage CustomPage { get; } = new CustomPage();
        public CustomTabbedPage CustomTabbedPage { get; } = new CustomTabbedPage();
        /// <summary>
        /// A plain base instance, without the entries PI or senior living add in their subclasses.
        /// </summary>
        public SharedFlyoutMenuPage SharedFlyoutMenuPage { get; } = new SharedFlyoutMenuPage();
        public RenritoCustomTabbedPage RenritoCustomTabbedPage { get; } = new RenritoCustomTabbedPage();
        public QRScannerPage QRScannerPage { get; } = new QRScannerPage();
        public ReportProblemPage ReportProblemPage { get; } = new ReportProblemPage();
        public SoftwareUpdatePage SoftwareUpdatePage { get; } = new SoftwareUpdatePage();
        public VideoStreamingWebView VideoStreamingWebView { get; } = new VideoStreamingWebView();
        public SamlLoginPage SamlLoginPage { get; } = new SamlLoginPage(); 
        public RenritoMixedListItem RenritoMixedListItem { get; } = new RenritoMixedListItem();
        /// <summary>
        /// Item is a one-argument template.
        /// </summary>
        public LockItem LockItem { get; } = new LockItem();
        /// <summary>
        /// Its values lack the com.renrito.Id prefix.
        /// </summary>
        public UserInputPopupPage UserInputPopupPage { get; } = new UserInputPopupPage();
        public LoadingProgressPopupPage LoadingProgressPopupPage { get; } = new LoadingProgressPopupPage();
        public ShowMessagePopupPage ShowMessagePopupPage { get; } = new ShowMessagePopupPage();
        public ShowStatusPopupPage ShowStatusPopupPage { get; } = new ShowStatusPopupPage();
        public ActionsheetPopupPage ActionsheetPopupPage { get; } = new ActionsheetPopupPage();
        /// <summary>
        /// Holds the bare "button1" and "button2" values.
        /// </summary>
        public AlertDialog AlertDialog { get; } = new AlertDialog();
        /// <summary>
        /// Segment is a one-argument template.
        /// </summary>
        public SegmentControl SegmentControl { get; } = new SegmentControl(); 
        public FullScreenMap FullScreenMap { get; } = new FullScreenMap();
        public MapController MapController { get; } = new MapController();
    }
}
