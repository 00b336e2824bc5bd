/*
 * Adds a horizontal row of icons after the information label, placed in grid column 1.
 */
using Xamarin.Forms;

namespace SharedUI.Controls.InformationSegments
{
    public class InformationSegmentWithMultipleIcons : InformationSegment
    {
        #region

        private readonly StackLayout iconLayout;

        #endregion


        #region 

        public InformationSegmentWithMultipleIcons(string information, params Image[] icons) : base(information)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;

            // One stack holds every icon, so AddIcon can append more after construction. With no
            // icons passed the stack stays empty.
            iconLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            foreach (var icon in icons)
            {
                iconLayout.Children.Add(icon);
            }

            Children.Add(iconLayout, 1, 0);

            // The added Auto column takes the width of the icon row.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
        }

        #endregion

        #region

        public void AddIcon(Image icon)
        {
            iconLayout.Children.Add(icon);
        }

        #endregion
    }
}
