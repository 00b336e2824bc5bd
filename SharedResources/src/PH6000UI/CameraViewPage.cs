/*
 * Identifiers for the camera view page: the page, the video player and the accept-alarm button.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class CameraViewPage
    {
        public string Page => "com.renrito.Id.CameraViewPage";
        public string Player => "com.renrito.Id.VideoView";
        public string AcceptAlarmCameraButton => "com.renrito.Id.AcceptAlarmCameraButton";
    }
}
