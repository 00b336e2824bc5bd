/*
 * Wraps a bordered round icon layout in a transparent grid and exposes that layout as IconFrame.
 */
using SharedUI.Controls.Layouts;
using Xamarin.Forms;


namespace SharedUI.Controls.Buttons
{
    public class RoundIconButtonWithBorder : CommandGridLayout
    {
        #region Properties

        public RoundIconWithBorderLayout IconFrame { get; private set; }

        #endregion


        #region .ctor

        public RoundIconButtonWithBorder(Color frameColor, 
            FontImageSource icon = null, float heightRequest = 40, float widthRequest = 40)
        {
            BackgroundColor = Color.Transparent;
            // All arguments are handed on unchanged, so an omitted size gives a 40 by 40 request
            // and an omitted icon passes null.
            IconFrame = new RoundIconWithBorderLayout(frameColor, icon, heightRequest, widthRequest);

            Children.Add(IconFrame);
        }

        #endregion
    }
}
