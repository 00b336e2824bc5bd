/*
 * Gathers the HomeCare catalogues used across pages: two raw ids, one instance of each page or
 * popup class, then one of each list item, layout and helper class. Each member is a get-only
 * property created with the object, so a caller gets the same instance on every read. Reached
 * through AutomationIds.HomeCare.CommonHomeCare, it is created once together with HomeCare.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class CommonHomeCare
    {
        /// <summary>
        /// These two ids are bare names without the com.renrito.Id. prefix.
        /// </summary>
        public string ProgressBar => "loadingProgressBar";
        public string PageOptions => "text1";
        public DefaultPage DefaultPage { get; } = new DefaultPage();
        /// <summary>
        /// This resolves to the DalviDexStandaloneUI AboutPage, which adds nothing to the SharedUI
        /// one.
        /// </summary>
        public AboutPage AboutPage { get; } = new AboutPage();
        public B3FotaSettingsPage B3FotaSettingsPage { get; } = new B3FotaSettingsPage();
        public ChangePasswordPage ChangePasswordPage { get; } = new ChangePasswordPage();
        public DeleteClientMessageErrorPopup DeleteClientMessageErrorPopup { get; } = new DeleteClientMessageErrorPopup();
        public EditTimeAndDatePopup EditTimeAndDatePopup { get; } = new EditTimeAndDatePopup();
        public FlyoutMenuPage FlyoutMenuPage { get; } = new FlyoutMenuPage();
        public LoginPage LoginPage { get; } = new LoginPage();
        public ReadClientMessagesPage ReadClientMessagesPage { get; } = new ReadClientMessagesPage();
        public RegistrationPage RegistrationPage { get; } = new RegistrationPage();
        public ScreenLockPage ScreenLockPage { get; } = new ScreenLockPage();
        public SegmentControlPage SegmentControlPage { get; } = new SegmentControlPage();
        public SplashPage SplashPage { get; } = new SplashPage();
        public WriteClientMessagePopup WriteClientMessagePopup { get; } = new WriteClientMessagePopup();

        /// <summary>
        /// From here on, the members are list items, layouts and a helper, many of whose ids need
        /// string.Format with a row value.
        /// </summary>
        public ResourceTaskItem ResourceTaskItem { get; } = new ResourceTaskItem();
        public SpecifiedTimesItem SpecifiedTimesItem { get; } = new SpecifiedTimesItem();
        public TimesheetItem TimesheetItem { get; } = new TimesheetItem();
        public ServiceItem ServiceItem { get; } = new ServiceItem();
        public ActivityItem ActivityItem { get; } = new ActivityItem();
        public PlannedActivityItem PlannedActivityItem { get; } = new PlannedActivityItem();
        public WorkshiftItem WorkshiftItem { get; } = new WorkshiftItem();
        public ClientMessageLayout ClientMessageLayout { get; } = new ClientMessageLayout();
        public ClientAddressLayout ClientAddressLayout { get; } = new ClientAddressLayout();
        public ClientPhoneNumberLayout ClientPhoneNumberLayout { get; } = new ClientPhoneNumberLayout();
        public ActivityOperationHelper ActivityOperationHelper { get; } = new ActivityOperationHelper();
        /// <summary>
        /// Tabs holds int tab positions, not string ids.
        /// </summary>
        public Tabs Tabs { get; } = new Tabs();
    }
}
