/*
 * Holds the action image identifier used in information segments.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class InformationSegmentWithIconAndButton
    {
        public string ActionImage => "com.renrito.Id.ActionImage";
    }
}
