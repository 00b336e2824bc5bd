/*
 * Yes/no action sheet that turns each segment's boolean result into a single OnResult event. It
 * reports false when the sheet is cancelled, whether by the button or by a background tap.
 */
using SharedUI.Controls.InformationSegments;
using System;

namespace SharedUI.PopUp
{
    public class ActionsheetQuestionPopupPage : AbstractActionsheetPopupPage<ActionsheetWithResultSegment<bool>>
    {
        public event EventHandler<bool> OnResult;

        public ActionsheetQuestionPopupPage(string header = "", string description = "") : base(header, description)
        {
            // Maps both cancel paths to a false result, since the base raises Canceling for each
            // of them.
            Canceling += ActionsheetWithResultPopupPage_Canceling;
        }

        public override void AddSegment(ActionsheetWithResultSegment<bool> segment)
        {
            segment.OnResult += Segment_OnResult;

            base.AddSegment(segment);
        }
        
        public override void CleanUpPage()
        {
            base.CleanUpPage();

            // Runs after base.CleanUpPage, which has already dropped the Canceling subscribers,
            // including this page's own handler.
            OnResult = null;
        }

        public override void ClearSegments()
        {
            foreach (var child in actionsheetSegmentLayout.Children)
            {
                if (child is ActionsheetWithResultSegment<bool> segment)
                {
                    segment.OnResult -= Segment_OnResult;
                }
            }

            base.ClearSegments();
        }

        void Segment_OnResult(object sender, ActionsheetSegmentResultEventArgs<bool> e)
        {
            OnResult?.Invoke(this, e.Result);

            // OnResult is raised first. The sheet is then removed, without awaiting, only when the
            // segment asks for it.
            if (e.ShouldPopOnResult)
                PopThisActionsheet();
        }

        void ActionsheetWithResultPopupPage_Canceling(object sender, EventArgs e)
        {
            OnResult?.Invoke(this, false);
        }
    }
}
