/*
 * Holds one fixed id, equal to CommunicationPage.SegmentControl.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class SegmentControlPage
    {
        public string SegmentControl => "com.renrito.Id.SegmentControl";
    }
}
