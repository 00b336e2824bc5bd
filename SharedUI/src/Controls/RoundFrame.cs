/*
 * Frame preset with 8-unit rounded corners, content clipped to them, no padding, full horizontal
 * fill and the shared background color.
 */
using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.Controls
{
    public class RoundFrame : Frame
    {
        public RoundFrame()
        {
            CornerRadius = 8;
            IsClippedToBounds = true;
            Padding = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = SharedStyles.BackgroundColor;
        }
    }
}
