/*
 * Full-screen map identifier, forwarded by DefaultAlarmDetailPage.FullscreenMap through the senior
 * living shared path.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class FullScreenMap
    {
        public string Map => "com.renrito.Id.FullscreenMap";
    }
}
