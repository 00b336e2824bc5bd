using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedResources.Styles;
using SharedUI.Navigation;
using Xamarin.Forms;

namespace SharedUI.Controls.InformationSegments
{
    /// <summary>
    /// One choice of an action sheet. A tap first raises OnSegmentTapped (the sheet closes itself
    /// there when ShouldPopActionsheet is set) and then runs the action with CommandParameter.
    /// A failing action is logged and, when a navigation service was given, shown as an error.
    /// </summary>
    public class ActionsheetSegment : InformationSegment
    {
        private const string DEBUG_TAG = nameof(ActionsheetSegment);

        private readonly Func<object, Task> action;
        private readonly INavigationService navigation;

        public event Func<Task> OnSegmentTapped;

        public ActionsheetSegment(string text, Func<object, Task> action, INavigationService navigation = null) : base(text)
        {
            this.action = action;
            this.navigation = navigation;

            Information.HorizontalTextAlignment = TextAlignment.Center;
            Information.TextColor = SharedStyles.AppThemeColor;

            Command = new Command(() => SegmentTapped().ForgetOrThrow(nameof(ActionsheetSegment)));
        }

        public bool ShouldPopActionsheet { get; set; } = true;

        private async Task SegmentTapped()
        {
            if (OnSegmentTapped != null)
            {
                await OnSegmentTapped();
            }

            try
            {
                await RunAction(CommandParameter);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Action of segment '{Information.Text}' failed. Ex: {ex}", ex);
                if (navigation != null)
                {
                    await navigation.ShowErrorAlert(ex);
                }
            }
        }

        protected virtual Task RunAction(object parameter) => action(parameter);
    }
}
