using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.Controls.InformationSegments
{
    /// <summary>
    /// Tappable row showing one line of information. The grid starts with one row and one star
    /// column holding the label at (0,0); subclasses add or replace columns around it.
    /// </summary>
    public class InformationSegment : CommandGridLayout
    {
        public InformationSegment(string information)
        {
            BackgroundColor = SharedStyles.BackgroundColor;
            Padding = SharedStyles.GetThickness16();
            ColumnSpacing = 16;
            RowSpacing = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
            };

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            };

            Information = new Label
            {
                Text = information,
                TextColor = SharedStyles.PrimaryTextColor,
                FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            Children.Add(Information, 0, 0);
        }

        public Label Information { get; }
    }
}
