/*
 * Holds fixed ids, all used as written, for the popup that edits a start and end time and date,
 * with save and cancel buttons.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class EditTimeAndDatePopup
    {
        public string SaveEditedTimeAndDateButton => "com.renrito.Id.SaveEditedTimeAndDateButton";
        public string CancelEditTimeAndDateButton => "com.renrito.Id.CancelEditTimeAndDateButton";
        public string StartMinutesPicker => "com.renrito.Id.StartMintuesPicker";
        public string StartHoursPicker => "com.renrito.Id.StartHoursPicker";
        public string StartDatePicker => "com.renrito.Id.StartDatePicker";
        public string EndHoursPicker => "com.renrito.Id.EndHoursPicker";
        public string EndMinutesPicker => "com.renrito.Id.EndMintuesPicker";
        public string EndDatePicker => "com.renrito.Id.EndDatePicker";
        /// <summary>
        /// Besides the separate hour and minute pickers, single start and end time pickers also
        /// exist.
        /// </summary>
        public string StartTimePicker => "com.renrito.Id.StartTimePicker";
        public string EndTimePicker => "com.renrito.Id.EndTimePicker";
    }
}
