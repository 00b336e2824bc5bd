/*
 * One-argument template; string.Format with 0 gives "com.renrito.Id.SegmentControl.Segment_0".
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class SegmentControl
    {
        public string Segment => "com.renrito.Id.SegmentControl.Segment_{0}";
    }
}
