/*
 * Holds fixed ids for the communication page; SegmentControl is identical to
 * SegmentControlPage.SegmentControl.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class CommunicationPage
    {
        public string Page => "com.renrito.Id.CommunicationPage";
        public string RefreshToolbarButton => "com.renrito.Id.RefreshToolbarButton";
        public string SegmentControl => "com.renrito.Id.SegmentControl";
    }
}
