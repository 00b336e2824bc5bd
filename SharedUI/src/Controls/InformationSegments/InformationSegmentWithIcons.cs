/*
 * Shows the wrapped label between two optional icons in a single-row, three-column grid. The base
 * constructor runs first, so Information already exists when the columns are laid out.
 */
using Xamarin.Forms;


namespace SharedUI.Controls.InformationSegments
{
    public class InformationSegmentWithIcons : InformationSegmentWithMultipleLines
    {
        #region

        public Image Icon { get; set; } = new Image();

        public Image OptionalIcon { get; set; } = new Image();

        #endregion


        #region

        public InformationSegmentWithIcons(string information, ImageSource icon, ImageSource optionalIcon = null) : base(information)
        {
            CreateSegment(icon, optionalIcon);
        }

        private void CreateSegment(ImageSource icon, ImageSource optionalIcon)
        {
            // These assignments replace any row and column definitions set earlier.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
            };

            // The middle Auto column takes the label's own width, and the two star columns split
            // what is left equally between the icons.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            };

            // With a null source the default empty Image stays, so all three columns are still
            // filled.
            if (icon != null)
            {
                Icon = SharedControls.LoadIconAsImage(icon);
            }

            if (optionalIcon != null)
            {
                OptionalIcon = SharedControls.LoadIconAsImage(optionalIcon);
            }

            // The grid holds the images present at this moment. Assigning Icon or OptionalIcon
            // later does not change what is shown.
            Children.Add(Icon, 0, 0);
            Children.Add(Information, 1, 0);
            Children.Add(OptionalIcon, 2, 0);
        }

        #endregion
    }
}
