/*
 * Identifiers for the alarm detail page. It inherits the senior living page buttons and icons and
 * adds its own literals. Map entries are forwarded from the senior living shared map classes.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class DefaultAlarmDetailPage : AbstractSeniorLivingPage
    {
        public string Page => "com.renrito.Id.AlarmDetailPage";
        public string ClientCallActionImage => "com.renrito.Id.ClientCallActionImage";
        public string ResourceCallActionImage => "com.renrito.Id.ResourceCallActionImage";
        public string LocationSegment => "com.renrito.Id.LocationSegment";
        /// <summary>
        /// Forwarded; the value comes from MapController.Map when that path resolves to the shared
        /// MapController.
        /// </summary>
        public string AlarmMap => SharedResources.AutomationIds.AutomationIds.SeniorLiving.Shared.MapController.Map;
        public string OpenOldMapButton => "com.renrito.Id.OpenOldMapButton";
        public string AlarmMapController => SharedResources.AutomationIds.AutomationIds.SeniorLiving.Shared.MapController.MapControl;
        public string AdditionalAlarmsDropDownLayout => "com.renrito.Id.AdditionalAlarmsDropDownLayout";
        /// <summary>
        /// Format template with two arguments, like AlarmDataItem.AlarmItem but with an
        /// AdditionalAlarmItem prefix.
        /// </summary>
        public string AdditionalAlarmItem => "com.renrito.Id.AdditionalAlarmItem_{0}_{1}";
        /// <summary>
        /// Same value as PlannedPresenceDetailPage.UnlockMedinceCabinetButton, so one string
        /// matches on both pages.
        /// </summary>
        public string UnlockMedinceCabinetButton => "com.renrito.Id.UnlockMedinceCabinetButton";
        public string ClientAlarmComment => "com.renrito.Id.ClientAlarmComment";
        /// <summary>
        /// One-argument template; string.Format with 2 gives
        /// "com.renrito.Id.AlarmFireInfoInformationSegment_2".
        /// </summary>
        public string AlarmFireInfoInformationSegment => "com.renrito.Id.AlarmFireInfoInformationSegment_{0}";
        public string AlarmInfoInformationSegment => "com.renrito.Id.AlarmInfoInformationSegment_{0}";
        public string CameraButton => "com.renrito.Id.CameraButton";
        /// <summary>
        /// One-argument template for each camera choice shown after CameraButton.
        /// </summary>
        public string CameraOption => "com.renrito.Id.CameraOption_{0}";
        public string AcceptAlarmButton => "com.renrito.Id.AcceptAlarmButton";
        public string UndoAcceptAlarmButton => "com.renrito.Id.UndoAcceptAlarmButton";
        public string EndAlarmButton => "com.renrito.Id.EndAlarmButton";
        public string RegisterPresenceOption => "com.renrito.Id.RegisterPresenceOption";
        public string EndWithoutPresenceOption => "com.renrito.Id.EndWithoutPresenceOption";
        /// <summary>
        /// Forwarded from the shared full-screen map entry.
        /// </summary>
        public string FullscreenMap => SharedResources.AutomationIds.AutomationIds.SeniorLiving.Shared.FullScreenMap.Map;
    }
}
