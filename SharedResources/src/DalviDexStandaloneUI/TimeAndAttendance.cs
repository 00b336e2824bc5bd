/*
 * Holds the id strings for the time and attendance screens: workshifts, client activities,
 * resource activities and their comments. The TimeAndAttendance root builds one object per page
 * class at construction and keeps it for its lifetime. ActiveClientActivityPage and
 * EditClientActivityPage derive from BaseClientActivityPage, so they expose its client and option
 * ids beside their own; the base class also has its own root property. Nested items such as
 * ServiceItem and ActivityItem are forwarded to AutomationIds.HomeCare.CommonHomeCare on each read
 * rather than stored. DoneClientActivityPage forwards one string through
 * AutomationIds.HomeCare.TimeAndAttendance.
 */
using SharedResources.AutomationIds.DalviDexSharedUI;

namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class TimeAndAttendance
    {
        /// <summary>
        /// Initialized once for each TimeAndAttendance instance, and each read of the property
        /// returns that same object.
        /// </summary>
        public ActiveClientActivityPage ActiveClientActivityPage { get; } = new ActiveClientActivityPage();
        public ActiveResourceActivityPage ActiveResourceActivityPage { get; } = new ActiveResourceActivityPage();
        public ActiveWorkshiftPage ActiveWorkshiftPage { get; } = new ActiveWorkshiftPage();
        public ActivityCommentEditorPage ActivityCommentEditorPage { get; } = new ActivityCommentEditorPage();
        public ActivityCommentPage ActivityCommentPage { get; } = new ActivityCommentPage();
        /// <summary>
        /// An instance of the base class itself, separate from the Active and Edit page objects
        /// that inherit from it.
        /// </summary>
        public BaseClientActivityPage BaseClientActivityPage { get; } = new BaseClientActivityPage();
        public DoneClientActivityPage DoneClientActivityPage { get; } = new DoneClientActivityPage();
        public EditClientActivityPage EditClientActivityPage { get; } = new EditClientActivityPage();
        public EditResourceActivityPage EditResourceActivityPage { get; } = new EditResourceActivityPage();
        public SpecifiedTimePage SpecifiedTimePage { get; } = new SpecifiedTimePage();
        public ViewFuturePlannedClientActivitiesPage ViewFuturePlannedClientActivitiesPage { get; } = new ViewFuturePlannedClientActivitiesPage();
        public ViewPerformedWorkshiftPage ViewPerformedWorkshiftPage { get; } = new ViewPerformedWorkshiftPage();
        public ViewPlannedClientActivityPage ViewPlannedClientActivityPage { get; } = new ViewPlannedClientActivityPage();
        public ViewPlannedResourceActivityPage ViewPlannedResourceActivityPage { get; } = new ViewPlannedResourceActivityPage();
        public ViewPlannedWorkshiftPage ViewPlannedWorkshiftPage { get; } = new ViewPlannedWorkshiftPage();
        public WorkshiftSelectorPage WorkshiftSelectorPage { get; } = new WorkshiftSelectorPage();
    }

    /// <summary>
    /// Inherits every id of BaseClientActivityPage, so ClientFullName and the option ids are
    /// reachable here without copying them.
    /// </summary>
    public class ActiveClientActivityPage : BaseClientActivityPage
    {
        /// <summary>
        /// Page is fixed, while PageId needs one argument to build its numbered form.
        /// </summary>
        public string Page => "com.renrito.Id.ActiveClientActivityPage";
        /// <summary>
        /// Example: argument 42 gives "com.renrito.Id.ActiveClientActivityPage_42".
        /// </summary>
        public string PageId => "com.renrito.Id.ActiveClientActivityPage_{0}";
        public string EndActivityButton => "com.renrito.Id.ActiveClientActivityEndActivityButton";
        /// <summary>
        /// Read from AutomationIds.HomeCare.CommonHomeCare each time, as ClientDetailPage and
        /// ViewPlannedClientActivityPage also do.
        /// </summary>
        public ClientMessageLayout ClientMessageLayout => AutomationIds.HomeCare.CommonHomeCare.ClientMessageLayout;
    }

    public class ActiveResourceActivityPage
    {
        public string Page => "com.renrito.Id.ActiveResourceActivityPage";
        /// <summary>
        /// Takes one argument, as ActiveClientActivityPage.PageId does, e.g. 9 gives
        /// "com.renrito.Id.ActiveResourceActivityPage_9".
        /// </summary>
        public string PageId => "com.renrito.Id.ActiveResourceActivityPage_{0}";
        public string EndButton => "com.renrito.Id.ActiveResourceActivityEndButton";
        /// <summary>
        /// Holds the same value as EditResourceActivityPage.RemoveResourceActivityIcon.
        /// </summary>
        public string RemoveResourceActivityIcon => "com.renrito.Id.RemoveResourceActivityIcon";
        public ResourceTaskItem ResourceTaskItem => AutomationIds.HomeCare.CommonHomeCare.ResourceTaskItem;
    }

    public class ActiveWorkshiftPage
    {
        public string Page => "com.renrito.Id.ActiveWorkshiftPage";
        public string PageId => "com.renrito.Id.ActiveWorkshiftPage_{0}";
        /// <summary>
        /// One button id covers both starting and ending a resource activity; the id does not say
        /// which action the button performs.
        /// </summary>
        public string StartEndResourceActivityButton => "com.renrito.Id.StartEndResourceActivityButton";
        /// <summary>
        /// Formatted with one argument that picks the option, e.g.
        /// "com.renrito.Id.StartResourceActivityOption_0".
        /// </summary>
        public string StartResourceActivityOption => "com.renrito.Id.StartResourceActivityOption_{0}";
        /// <summary>
        /// This value and the next three use "ID" in capitals, unlike the "Id" used elsewhere. C#
        /// string equality is case sensitive by default, so they do not equal an "Id" spelling.
        /// </summary>
        public string LogoutWorkShiftIcon => "com.renrito.ID.LogoutWorkShiftIcon";
        public string LogoutOption => "com.renrito.ID.LogoutOption";
        public string EndWorkshiftWithApprovalOption => "com.renrito.ID.EndWorkshiftWithApprovalOption";
        public string EndWorkshiftWithoutApprovalOption => "com.renrito.ID.EndWorkshiftWithoutApprovalOption";
        /// <summary>
        /// The value is prefixed with ActiveWorkshift, unlike the property name.
        /// </summary>
        public string RegretWorkshiftButton => "com.renrito.Id.ActiveWorkshiftRegretWorkshiftButton";
        public ActivityItem ActivityItem => AutomationIds.HomeCare.CommonHomeCare.ActivityItem;
    }

    /// <summary>
    /// Has no Page id; the class holds only the buttons, text editor and type picker of the comment
    /// editor.
    /// </summary>
    public class ActivityCommentEditorPage
    {
        public string SaveCommentButton => "com.renrito.Id.SaveCommentButton";
        public string CancelCommentButton => "com.renrito.Id.CancelCommentButton";
        public string DeleteCommentButton => "com.renrito.Id.DeleteCommentButton";
        public string CommentEditior => "com.renrito.Id.CommentEditior";
        public string CommentTypePicker => "com.renrito.Id.CommentTypePicker";
    }

    public class ActivityCommentPage
    {
        public string Page => "com.renrito.Id.ActivityCommentPage";
        public string AddCommentButton => "com.renrito.Id.AddCommentButton";
        public string NoCommentsLayout => "com.renrito.Id.NoCommentsLayout";
        /// <summary>
        /// Takes one argument, e.g. 0 gives "com.renrito.Id.SavedActivityNote_0". The other ids in
        /// this class are fixed.
        /// </summary>
        public string SavedActivityNote => "com.renrito.Id.SavedActivityNote_{0}";
    }

    public class BaseClientActivityPage
    {
        /// <summary>
        /// One argument, for example a client key, e.g. "com.renrito.Id.ClientFullName_7".
        /// </summary>
        public string ClientFullName => "com.renrito.Id.ClientFullName_{0}";
        public string OpenClientInformationButton => "com.renrito.Id.OpenClientInformationButton";
        public string OpenNotesButton => "com.renrito.Id.OpenNotesButton";
        public string SpecifiedTimesButton => "com.renrito.Id.SpecifiedTimesButton";
        public string DoubleManningButton => "com.renrito.Id.DoubleManningButton";
        /// <summary>
        /// Holds the same value as the documentation-button ids in ClientDetailPage,
        /// PAActiveWorkShiftPage and ViewPlannedClientActivityPage.
        /// </summary>
        public string OpenPulsenDocumentationButton => "com.renrito.Id.OpenPulsenDocumentationButton";
        /// <summary>
        /// DeclineVisitOption and LockAppOption below hold the same values as the like-named ids in
        /// ViewPlannedClientActivityPage.
        /// </summary>
        public string PageOptions => "com.renrito.Id.ClientActivityPageOptions";
        public string DeclineVisitOption => "com.renrito.Id.DeclineVisitOption";
        public string CancelVisitOption => "com.renrito.Id.CancelVisitOption";
        public string LockAppOption => "com.renrito.Id.LockAppOption";
        public string ShowFutureClientActivities => "com.renrito.Id.ClientActivityShowFutureClientActivities";
        public ServiceItem ServiceItem => AutomationIds.HomeCare.CommonHomeCare.ServiceItem;
    }

    /// <summary>
    /// Does not derive from BaseClientActivityPage, so it has none of the option ids of the base
    /// class.
    /// </summary>
    public class DoneClientActivityPage
    {
        public string Page => "com.renrito.Id.DoneClientActivityPage";
        public string DoubleManning => "com.renrito.Id.DoubleManning";
        public string ValidationMessage => "com.renrito.Id.ValidationMessage";
        public string NoteText => "com.renrito.Id.NoteText";
        public string EditButton => "com.renrito.Id.DoneClientActivityEditButton";
        public ServiceItem ServiceItem => AutomationIds.HomeCare.CommonHomeCare.ServiceItem;
        /// <summary>
        /// Returns whatever that ViewPlannedClientActivityPage member yields rather than a literal
        /// of its own, so changes there carry over here.
        /// </summary>
        public string OpenClientDetailButton => AutomationIds.HomeCare.TimeAndAttendance.ViewPlannedClientActivityPage.OpenClientDetailButton;
    }

    /// <summary>
    /// Two of the values below start with "com.Renrito" in capitals. The match is case sensitive,
    /// so they have to stay as written.
    /// </summary>
    public class EditClientActivityPage : BaseClientActivityPage
    {
        public string Page => "com.renrito.Id.EditClientActivityPage";
        public string DoneEditActivityButton => "com.renrito.Id.EditClientActivityDoneEditActivityButton";
        public string PerformedActivityStartTimePicker => "com.Renrito.Id.PerformedActivityStartTimePicker";
        public string PerformedActivityEndTimePicker => "com.Renrito.Id.PerformedActivityEndTimePicker";
    }

    public class EditResourceActivityPage
    {
        public string Page => "com.renrito.Id.EditResourceActivityPage";
        public string EditButton => "com.renrito.Id.EditResourceActivityEditButton";
        public string CloseButton => "com.renrito.Id.EditResourceActivityCloseButton";
        public string RemoveResourceActivityIcon => "com.renrito.Id.RemoveResourceActivityIcon";
        /// <summary>
        /// Holds the same value, capital R included, as
        /// EditClientActivityPage.PerformedActivityStartTimePicker. This page has no end-time
        /// picker id.
        /// </summary>
        public string PerformedActivityStartTimePicker => "com.Renrito.Id.PerformedActivityStartTimePicker";
        public ResourceTaskItem ResourceTaskItem => AutomationIds.HomeCare.CommonHomeCare.ResourceTaskItem;
    }

    public class SpecifiedTimePage
    {
        /// <summary>
        /// The value says SpecifiedTimesPage, in the plural, unlike the class name.
        /// </summary>
        public string Page => "com.renrito.Id.SpecifiedTimesPage";
        /// <summary>
        /// The property is named SpecifiedTimes but returns the SpecifiedTimesItem member.
        /// </summary>
        public SpecifiedTimesItem SpecifiedTimes => AutomationIds.HomeCare.CommonHomeCare.SpecifiedTimesItem;
    }

    public class ViewFuturePlannedClientActivitiesPage
    {
        /// <summary>
        /// The value uses the wording ShowAllFutureClientActivities, not the wording of the class
        /// name.
        /// </summary>
        public string Page => "com.renrito.Id.ShowAllFutureClientActivitiesPage";
        public string ShowDetailsButton => "com.renrito.Id.ShowAllFutureClientActivitiesDetailsButton";
        public PlannedActivityItem PlannedActivityItem => AutomationIds.HomeCare.CommonHomeCare.PlannedActivityItem;
    }

    public class ViewPerformedWorkshiftPage
    {
    }

    public class ViewPlannedClientActivityPage
    {
        /// <summary>
        /// The value drops the View prefix of the class name.
        /// </summary>
        public string Page => "com.renrito.Id.PlannedClientActivityPage";
        public string StartActivityButton => "com.renrito.Id.PlannedClientActivityStartActivityButton";
        public string OpenClientDetailButton => "com.renrito.Id.OpenClientDetailButton";
        /// <summary>
        /// Unlike most ids there is no underscore before the argument: 1 gives
        /// "com.renrito.Id.AddressOption1". The same applies to PhoneOption.
        /// </summary>
        public string AddressOption => "com.renrito.Id.AddressOption{0}";
        /// <summary>
        /// Unlike AddressOption, this value keeps the underscore, e.g. 2 gives
        /// "com.renrito.Id.HomeAddress_2".
        /// </summary>
        public string HomeAddress => "com.renrito.Id.HomeAddress_{0}";
        public string PhoneOption => "com.renrito.Id.PhoneOption{0}";
        /// <summary>
        /// This class does not derive from BaseClientActivityPage, so the shared option values are
        /// spelled out again here.
        /// </summary>
        public string DeclineVisitOption => "com.renrito.Id.DeclineVisitOption";
        public string LockAppOption => "com.renrito.Id.LockAppOption";
        public string OpenPulsenDocumentationButton => "com.renrito.Id.OpenPulsenDocumentationButton";
        public ServiceItem ServiceItem => AutomationIds.HomeCare.CommonHomeCare.ServiceItem;
        public ClientMessageLayout ClientMessageLayout => AutomationIds.HomeCare.CommonHomeCare.ClientMessageLayout;
    }

    public class ViewPlannedResourceActivityPage
    {
        public string Page => "com.renrito.Id.ViewPlannedResourceActivityPage";
        /// <summary>
        /// Takes one argument and follows the PageId pattern of the active resource activity page.
        /// </summary>
        public string PageId => "com.renrito.Id.ViewPlannedResourceActivityPage_{0}";
        public string StartButton => "com.renrito.Id.PlannedResourceActivityStartButton";
        public ResourceTaskItem ResourceTaskItem => AutomationIds.HomeCare.CommonHomeCare.ResourceTaskItem;
    }

    public class ViewPlannedWorkshiftPage 
    {
        public string Page => "com.renrito.Id.ViewPlannedWorkshiftPage";
        /// <summary>
        /// The value is StartPlannedWorkshiftButton, which differs from the StartPAWorkshiftButton
        /// value in PAMainPage.
        /// </summary>
        public string StartWorkshiftButton => "com.renrito.Id.StartPlannedWorkshiftButton";
        public ActivityItem ActivityItem => AutomationIds.HomeCare.CommonHomeCare.ActivityItem;
    }

    public class WorkshiftSelectorPage
    {
        public string Page => "com.renrito.Id.WorkshiftSelectorPage";
        /// <summary>
        /// A fixed id, while WorkshiftItem below forwards to AutomationIds.HomeCare.CommonHomeCare.
        /// </summary>
        public string StartUnplannedWorkshiftButton => "com.renrito.Id.StartUnplannedWorkshiftButton";
        public WorkshiftItem WorkshiftItem => AutomationIds.HomeCare.CommonHomeCare.WorkshiftItem;
    }
}
