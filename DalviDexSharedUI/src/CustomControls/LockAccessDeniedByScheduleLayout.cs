using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedResources.AutomationIds;
using SharedResources.Styles;
using SharedUI;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls
{
    /// <summary>
    /// Banner telling why lock access is denied by the schedule. It follows the schedule's last
    /// evaluation through bindings and is hidden while access is allowed or when there is no
    /// schedule.
    /// </summary>
    public class LockAccessDeniedByScheduleLayout : StackLayout
    {
        public LockAccessDeniedByScheduleLayout(LockAccessSchedule lockAccessSchedule)
        {
            AutomationId = AutomationIds.DalviDexShared.LockAccessDeniedByScheduleLayout.Layout;
            Orientation = StackOrientation.Horizontal;
            Padding = SharedStyles.GetThickness16();
            Spacing = 8;
            BackgroundColor = SharedStyles.BackgroundColor;

            var reasonLabel = SharedControls.GetLabel(string.Empty, NamedSize.Medium, 0, SharedStyles.TomatoRed);
            reasonLabel.SetBinding(Label.TextProperty, nameof(LockAccessSchedule.AccessDeniedReason));

            Children.Add(SharedControls.LoadIconAsImage("\ue950", SharedStyles.TomatoRed));
            Children.Add(reasonLabel);

            if (lockAccessSchedule == null)
            {
                IsVisible = false;
            }
            else
            {
                BindingContext = lockAccessSchedule;
                this.SetBinding(IsVisibleProperty, nameof(LockAccessSchedule.AccessIsDenied));
            }
        }
    }
}
