/*
 * Places the header and information lines between a leading icon and an optional trailing icon. It
 * reuses the two-row grid built by the base segment and replaces its single column with three.
 */
using Xamarin.Forms;

namespace SharedUI.Controls.InformationSegments
{
    /// <summary>
    /// Header and information between a leading icon and an optional trailing icon; a null icon
    /// leaves its column empty.
    /// </summary>
    public class InformationSegmentWithHeaderAndIcons : InformationSegmentWithHeader
    {
        public InformationSegmentWithHeaderAndIcons(string header, string information, ImageSource icon, ImageSource optionalIcon, bool hasMultipleLines = false)
            : base(header, information, hasMultipleLines)
        {
            // The star middle column takes the remaining width. The Auto columns on each side size
            // to their icons.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
            };

            // The header and information keep their rows 0 and 1 but move to the middle column.
            Children.Add(Header, 1, 0);
            Children.Add(Information, 1, 1);

            if (icon != null)
            {
                // Column 0 only, rows 0 up to 2, so the icon spans both text lines.
                Children.Add(SharedControls.LoadIconAsImage(icon), 0, 1, 0, 2);
            }

            if (optionalIcon != null)
            {
                // Same row span as the leading icon, in column 2.
                Children.Add(SharedControls.LoadIconAsImage(optionalIcon), 2, 3, 0, 2);
            }
        }
    }
}
