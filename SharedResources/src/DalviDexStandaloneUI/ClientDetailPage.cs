/*
 * Returns fixed id strings for the client detail screen and forwards five nested item properties
 * to members of AutomationIds.HomeCare. Every property is expression-bodied, so each read returns
 * the literal again or reads the forwarded member again; nothing is stored on the instance. Two of
 * the values are composite format strings, and they match nothing until their arguments are filled
 * in.
 */
using SharedResources.AutomationIds.DalviDexSharedUI;
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ClientDetailPage
    {
        /// <summary>
        /// Takes one argument where most Page values take none, e.g. 5 gives
        /// "com.renrito.Id.ClientDetailPage_5".
        /// </summary>
        public string Page => "com.renrito.Id.ClientDetailPage_{0}";
        public string SegmentController => "com.renrito.Id.ClientDetailPage.SegmentController";
        public string StartClientActivityButton => "com.renrito.Id.StartClientActivityButton";
        /// <summary>
        /// Takes two arguments joined by a hyphen, e.g. 3 and 8 give
        /// "com.renrito.Id.PlannedClientActivityOption_3-8". With string.Format, passing fewer than
        /// two arguments throws a FormatException.
        /// </summary>
        public string PlannedClientActivityOption => "com.renrito.Id.PlannedClientActivityOption_{0}-{1}";
        public string UnplannedClientActivityOption => "com.renrito.Id.UnplannedClientActivityOption";
        public string BatteryWarningLayout => "com.renrito.Id.ClientBatteryWarningLayout";
        /// <summary>
        /// The value says NoClientDevicesLayout, in the plural, so a text search for the property
        /// name alone will not find it.
        /// </summary>
        public string NoClientDeviceLayout => "com.renrito.Id.NoClientDevicesLayout";
        public string ManageLocksButton => "com.renrito.Id.ClientDetailPage.ManageLocksButton";
        public string FuturePlannedClientActivitiesToolbarItem => "com.renrito.Id.ClientDetailPage.FuturePlannedClientActivitiesToolbarItem";
        public string OpenPulsenDocumentationButton => "com.renrito.Id.OpenPulsenDocumentationButton";
        public DeviceControlItem DeviceControlItem => AutomationIds.HomeCare.DalviDexShared.DeviceControlItem;
        public ServiceItem ServiceItem => AutomationIds.HomeCare.CommonHomeCare.ServiceItem;
        public ClientItem ClientItem => AutomationIds.HomeCare.DalviDexShared.ClientItem;
        public ClientMessageLayout ClientMessageLayout => AutomationIds.HomeCare.CommonHomeCare.ClientMessageLayout;
        public LockAccessDeniedByScheduleLayout LockAccessDeniedByScheduleLayout => AutomationIds.HomeCare.DalviDexShared.LockAccessDeniedByScheduleLayout;
    }
}
