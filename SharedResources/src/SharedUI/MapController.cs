/*
 * Map control and map identifiers, forwarded by the alarm detail page.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class MapController
    {
        public string MapControl => "com.renrito.Id.MapController";
        public string Map => "com.renrito.Id.CustomMap";
    }
}
