/*
 * Button preset with the shared background and text colors and a platform-dependent corner radius:
 * 25 on iOS, 50 on every other platform.
 */
using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.Controls.Buttons
{
    public class RenritoButton : Button
    {
        public RenritoButton()
        {
            BackgroundColor = SharedStyles.BackgroundColor;
            TextColor = SharedStyles.PrimaryTextColor;

            if (Device.RuntimePlatform == "iOS")
            {
                CornerRadius = 25;
            }
            else
            {
                CornerRadius = 50;
            }
        }
    }
}
