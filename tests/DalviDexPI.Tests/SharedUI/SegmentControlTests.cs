/*
 * Checks the selection of SegmentControl. Tapping a segment button selects it and recolours the
 * buttons, but a tap is ignored while the task that SelectedSegmentIndexChanged returned for the
 * previous change is unfinished. Tapping the control itself moves to the next segment and wraps
 * round. Here the handler returns an unfinished task for the first change only, which keeps the
 * control busy until the test completes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedResources.Styles;
using SharedUI.Controls.SegmentControls;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.UI
{
    public class SegmentControlTests
    {
        [Fact]
        public async Task SelectionFollowsTapsAndIgnoresTapsWhileTheChangeIsHandled()
        {
            Forms.Init();
            var control = new SegmentControl();
            control.AddSegment("All");
            control.AddSegment("Latest");
            control.AddSegment("Other");
            // Reads the buttons from the control's StackLayout, in the order the segments were
            // added.
            var segments = ((StackLayout)control.Content).Children.Cast<Button>().ToList();
            var changes = new List<int>();
            var firstHandled = new TaskCompletionSource<bool>();
            control.SelectedSegmentIndexChanged += (sender, index) =>
            {
                changes.Add(index);
                return changes.Count == 1 ? firstHandled.Task : Task.CompletedTask;
            };
            // The first segment starts selected and carries the highlight colour.
            Assert.Equal(SharedStyles.RenritoBlue, segments[0].BackgroundColor);

            ((IButtonController)segments[1]).SendClicked();
            Assert.Equal(1, control.SelectedSegmentIndex);
            Assert.Equal(SharedStyles.RenritoBlue, segments[1].BackgroundColor);
            Assert.Equal(SharedStyles.BackgroundColor, segments[0].BackgroundColor);

            // The change to 1 is still being handled: this tap does nothing.
            ((IButtonController)segments[2]).SendClicked();
            Assert.Equal(1, control.SelectedSegmentIndex);

            firstHandled.SetResult(true);
            // The buttons are enabled again once the first handler task completes, which happens
            // asynchronously, so the test polls.
            await Wait.Until(() => segments[2].IsEnabled);
            ((IButtonController)segments[2]).SendClicked();
            Assert.Equal(2, control.SelectedSegmentIndex);

            // Tapping the control moves to the next segment and wraps round.
            control.TapObject();
            Assert.Equal(0, control.SelectedSegmentIndex);
            // The ignored tap never reached the handler, so only three changes were recorded: two
            // taps on buttons and one on the control.
            Assert.Equal(new[] { 1, 2, 0 }, changes);
        }
    }
}
