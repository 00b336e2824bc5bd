/*
 * Groups alarm pages; it holds one DefaultAlarmDetailPage, created along with the group.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class Alarm
    {
        public DefaultAlarmDetailPage DefaultAlarmDetailPage { get; } = new DefaultAlarmDetailPage();
    }
}
