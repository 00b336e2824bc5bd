/*
 * Groups the id strings for the personal assistance screens behind one root object.
 * PersonalAssistance builds one instance of each page class when it is created and keeps it in a
 * get-only property, so repeated reads through the same root return the same page objects. Each
 * page class returns its literals on every read. Several two-argument templates share one row-pair
 * pattern, so a row and its buttons are formatted with the same two values. PAMainPage and
 * PATimeSheetMainPage forward their list items to AutomationIds.HomeCare instead of holding
 * literals.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class PersonalAssistance
    {
        /// <summary>
        /// Created by the initializer when PersonalAssistance is constructed. A second
        /// PersonalAssistance gets its own separate page objects.
        /// </summary>
        public PAActiveWorkShiftPage ActiveWorkShiftPage { get; } = new PAActiveWorkShiftPage();
        public PAMainPage MainPage { get; } = new PAMainPage();
        public PATimesheetDetailsPage TimesheetDetailsPage { get; } = new PATimesheetDetailsPage();
        public PATimesheetHelpPage TimesheetHelpPage { get; } = new PATimesheetHelpPage();
        public PATimesheetSigningDonePage TimesheetSigningDonePage { get; } = new PATimesheetSigningDonePage();
        public PATimeSheetMainPage TimeSheetMainPage { get; } = new PATimeSheetMainPage();
        public PAWaitForMobileBankIdPage WaitForMobileBankIdPage { get; } = new PAWaitForMobileBankIdPage();
        public PAVerifyWorkshiftPage VerifyWorkshiftPage { get; } = new PAVerifyWorkshiftPage();
    }

    public class PAActiveWorkShiftPage
    {
        /// <summary>
        /// The value spells Workshift as one word, while the class name splits it as WorkShift.
        /// </summary>
        public string Page => "com.renrito.Id.PersonalAssistanceActiveWorkshiftPage";
        public string EndWorkShiftButton => "com.renrito.Id.EndPersonalAssistanceWorkshiftButton";
        public string CreateBreaksButton => "com.renrito.Id.CreateBreaksButton";
        /// <summary>
        /// Takes two arguments, e.g. 0 and 1 give "com.renrito.Id.BreakItem_0-1". The delete
        /// button uses the same pair, so it matches its break.
        /// </summary>
        public string BreakItem => "com.renrito.Id.BreakItem_{0}-{1}";
        public string DeleteBreakItemButton => "com.renrito.Id.DeleteBreakItemButton_{0}-{1}";
        /// <summary>
        /// Holds the same value as BaseClientActivityPage.OpenNotesButton, so both screens share
        /// this id.
        /// </summary>
        public string OpenNotesButton => "com.renrito.Id.OpenNotesButton";
        public string ActiveNoteItem => "com.renrito.Id.ActiveNoteItem";
        public string LogoutButton => "com.renrito.Id.PALogoutButton";
        /// <summary>
        /// The value ends in Toggle, not Switch.
        /// </summary>
        public string NightWatchSwitch => "com.renrito.Id.NightWatchToggle";
        public string OpenPulsenDocumentationButton => "com.renrito.Id.OpenPulsenDocumentationButton";
        /// <summary>
        /// Holds the same value as PAMainPage.OpenTimesheetsButton.
        /// </summary>
        public string OpenTimesheetsButton => "com.renrito.Id.OpenTimesheetsButton";
    }

    public class PAMainPage
    {
        public string Page => "com.renrito.Id.PAMainPage";
        public string OpenTimesheetsButton => "com.renrito.Id.OpenTimesheetsButton";
        public string StartWorkshiftButton => "com.renrito.Id.StartPAWorkshiftButton";
        /// <summary>
        /// Fully qualified because this file imports no namespace. The object is read from
        /// AutomationIds.HomeCare on each access.
        /// </summary>
        public SharedResources.AutomationIds.DalviDexSharedUI.ClientItem ClientItem => AutomationIds.HomeCare.DalviDexShared.ClientItem;
    }

    public class PATimesheetDetailsPage
    {
        public string Page => "com.renrito.Id.PATimesheetDetailsPage";
        public string AddAssistanceTimeButton => "com.renrito.Id.AddAssistanceTimeButton";
        public string SaveTimesheetButton => "com.renrito.Id.SaveTimesheetButton";
        public string SignTimesheetButton => "com.renrito.Id.SignTimesheetButton";
        public string ResetTimeSheetButton => "com.renrito.Id.ResetTimeSheetButton";
        public string TimesheetHelpButton => "com.renrito.Id.TimesheetHelpButton";
        /// <summary>
        /// Example: arguments 1 and 3 give "com.renrito.Id.AssistanceTimeItem_1-3".
        /// </summary>
        public string AssistanceTimeItem => "com.renrito.Id.AssistanceTimeItem_{0}-{1}";
        /// <summary>
        /// Formatted with the same two values as AssistanceTimeItem, e.g. 1 and 3 give
        /// "com.renrito.Id.DeleteAssistanceTimeItemButton_1-3", which ties the button to that row.
        /// The day and type pickers below follow the same pair.
        /// </summary>
        public string DeleteAssistanceTimeItemButton => "com.renrito.Id.DeleteAssistanceTimeItemButton_{0}-{1}";
        public string AssistanceTimeDayPicker => "com.renrito.Id.AssistanceTimeDayPicker_{0}-{1}";
        public string AssistanceTimeTypePicker => "com.renrito.Id.AssistanceTimeTypePicker_{0}-{1}";
    }

    public class PATimesheetHelpPage
    {
        public string Page => "com.renrito.Id.PATimesheetHelpPage";
    }

    public class PATimesheetSigningDonePage
    {
        public string Page => "com.renrito.Id.PATimesheetSigningDonePage";
        /// <summary>
        /// The value names no page, so it is not specific to this screen.
        /// </summary>
        public string BackButton => "com.renrito.Id.BackButton";
    }

    public class PATimeSheetMainPage
    {
        /// <summary>
        /// The value reads PATimesheetsMainPage, with a plural and a lower-case s, unlike the class
        /// name.
        /// </summary>
        public string Page => "com.renrito.Id.PATimesheetsMainPage";
        /// <summary>
        /// The value ends in TimesheetTabSegment.
        /// </summary>
        public string TimesheetTabs => "com.renrito.Id.TimesheetTabSegment";
        /// <summary>
        /// Fully qualified to this file's own namespace. The object comes from
        /// AutomationIds.HomeCare.CommonHomeCare on each read.
        /// </summary>
        public SharedResources.AutomationIds.DalviDexStandaloneUI.TimesheetItem TimesheetItem => AutomationIds.HomeCare.CommonHomeCare.TimesheetItem;
        public string AwaitingTimeSheetDropDown => "com.renrito.Id.AwaitingTimesheetsDropDownLayout";
    }

    /// <summary>
    /// Has button ids only and no Page value, unlike every other page class in this file.
    /// </summary>
    public class PAWaitForMobileBankIdPage
    {
        public string CancelButton => "com.renrito.Id.CancelButton";
        public string CloseButton => "com.renrito.Id.CloseButton";
    }

    public class PAVerifyWorkshiftPage
    {
        public string Page => "com.renrito.Id.PAVerifyWorkshiftPage";
        public string CancelVerifyWorkshiftButton => "com.renrito.Id.CancelVerifyWorkshiftButton";
        public string ReportWorkshiftLaterButton => "com.renrito.Id.ReportWorkshiftLaterButton";
        public string ReportWorkshiftNowButton => "com.renrito.Id.ReportWorkshiftNowButton";
        /// <summary>
        /// Formatted with two arguments, like the other row items, e.g.
        /// "com.renrito.Id.VisitItem_0-2".
        /// </summary>
        public string VisitItem => "com.renrito.Id.VisitItem_{0}-{1}";
    }
}
