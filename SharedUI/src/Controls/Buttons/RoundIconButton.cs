/*
 * Centers a single transparent-backed Image in a transparent grid. Both constructors end in the
 * same setup, and only the first gives the image a source.
 */
using SharedResources.Styles;
using Xamarin.Forms;


namespace SharedUI.Controls.Buttons
{
    public class RoundIconButton : CommandGridLayout
    {
        #region Properties

        public Image Icon { get; } = new Image();

        #endregion


        #region .ctor

        public RoundIconButton(FontImageSource icon)
        {
            // Icon is created by its initializer before this body runs, so it is never null here.
            // Without this argument the image has no source until a caller sets one.
            Icon.Source = icon;

            CreateSegment();
        }

        public RoundIconButton()
        {
            CreateSegment();
        }

        #endregion


        #region Methods

        private void CreateSegment()
        {
            BackgroundColor = Color.Transparent;

            Icon.HorizontalOptions = LayoutOptions.Center;
            Icon.VerticalOptions = LayoutOptions.Center;
            Icon.BackgroundColor = Color.Transparent;

            Children.Add(Icon);
        }

        #endregion
    }
}
