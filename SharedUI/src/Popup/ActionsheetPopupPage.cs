/*
 * Action sheet whose segments can close it when tapped. A segment with ShouldPopActionsheet gets
 * PopThisActionsheet attached, and ClearSegments detaches that handler from every segment before
 * the base removes them.
 */
using SharedUI.Controls.InformationSegments;

namespace SharedUI.PopUp
{
    public class ActionsheetPopupPage : AbstractActionsheetPopupPage<ActionsheetSegment>
    {
        public ActionsheetPopupPage(string header = "", string description = "") : base(header, description)
        {
        }

        public override void AddSegment(ActionsheetSegment segment)
        {
            if (segment.ShouldPopActionsheet)
                segment.OnSegmentTapped += PopThisActionsheet;

            base.AddSegment(segment);
        }

        public override void ClearSegments()
        {
            // Must run before base.ClearSegments, because the children are gone afterwards.
            // Removing a handler from a segment that never had it attached has no effect.
            foreach (var child in actionsheetSegmentLayout.Children)
            {
                if (child is ActionsheetSegment segment)
                {
                    segment.OnSegmentTapped -= PopThisActionsheet;
                }
            }

            base.ClearSegments();
        }
    }
}
