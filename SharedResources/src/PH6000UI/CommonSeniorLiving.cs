/*
 * Root of the senior living identifiers, holding one instance of each page, item and tab set. Each
 * instance is created with the root and cannot be replaced. MainPage reads its AlarmDataItem
 * through AutomationIds.SeniorLiving.CommonSeniorLiving, so it depends on this entry.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class CommonSeniorLiving
    {
        public AboutPage AboutPage { get; } = new AboutPage();
        public AbstractSeniorLivingPage AbstractSeniorLivingPage { get; } = new AbstractSeniorLivingPage();
        public CameraViewPage CameraViewPage { get; } = new CameraViewPage();
        public CombiQUnlockDoorPage CombiQUnlockDoorPage { get; } = new CombiQUnlockDoorPage();
        public FlyoutMenuPage FlyoutMenuPage { get; } = new FlyoutMenuPage();
        public LoginPage LoginPage { get; } = new LoginPage();
        public MainPage MainPage { get; } = new MainPage();
        public NetworkInfoPage NetworkInfoPage { get; } = new NetworkInfoPage();
        public PlannedPresenceDetailPage PlannedPresenceDetailPage { get; } = new PlannedPresenceDetailPage();
        public RegistrationPage RegistrationPage { get; } = new RegistrationPage();
        public SelectYourWardPage SelectYourWardPage { get; } = new SelectYourWardPage(); 
        public SplashPage SplashPage { get; } = new SplashPage();
        /// <summary>
        /// Row templates take two format arguments.
        /// </summary>
        public AlarmDataItem AlarmDataItem { get; } = new AlarmDataItem(); 
        /// <summary>
        /// Holds integer tab indexes, not string identifiers.
        /// </summary>
        public Tabs Tabs { get; } = new Tabs();
    }
}
