using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.Controls.InformationSegments
{
    /// <summary>
    /// Segment with a header line above the information line. With hasMultipleLines the
    /// information wraps onto further lines instead of being cut off.
    /// </summary>
    public class InformationSegmentWithHeader : InformationSegment
    {
        public InformationSegmentWithHeader(string header, string information, bool hasMultipleLines = false) : base(information)
        {
            Header = new Label
            {
                Text = header,
                TextColor = SharedStyles.PrimaryTextColor,
                FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            Information.TextColor = SharedStyles.SecondaryTextColor;
            Information.FontSize = SharedStyles.GetFontSize(NamedSize.Small, typeof(Label));
            if (hasMultipleLines)
            {
                Information.LineBreakMode = LineBreakMode.WordWrap;
            }

            // The header takes row 0 and the information moves down to row 1.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            Children.Add(Header, 0, 0);
            Children.Add(Information, 0, 1);
        }

        public Label Header { get; }
    }
}
