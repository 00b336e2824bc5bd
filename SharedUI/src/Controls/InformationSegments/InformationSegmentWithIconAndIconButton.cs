using SharedUI.Controls.Buttons;
using Xamarin.Forms;

namespace SharedUI.Controls.InformationSegments
{
    /// <summary>
    /// Icon and information followed by a round icon button. The button has its own Command, so a
    /// tap on it runs that command and not the segment's.
    /// </summary>
    public class InformationSegmentWithIconAndIconButton : InformationSegment
    {
        public InformationSegmentWithIconAndIconButton(string information, ImageSource icon, FontImageSource buttonIcon, Color buttonBackgroundColor)
            : base(information)
        {
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
            };

            IconButton = new RoundIconButtonWithBorder(buttonBackgroundColor, buttonIcon)
            {
                VerticalOptions = LayoutOptions.Center
            };

            Children.Add(SharedControls.LoadIconAsImage(icon), 0, 0);
            Children.Add(Information, 1, 0);
            Children.Add(IconButton, 2, 0);
        }

        public RoundIconButtonWithBorder IconButton { get; }
    }
}
