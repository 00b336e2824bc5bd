/*
 * Information segment whose label wraps long text across lines at word boundaries.
 */
using Xamarin.Forms;

namespace SharedUI.Controls.InformationSegments
{
    public class InformationSegmentWithMultipleLines : InformationSegment
    {
        public InformationSegmentWithMultipleLines(string information) : base(information)
        {
            Information.LineBreakMode = LineBreakMode.WordWrap;
        }
    }
}
