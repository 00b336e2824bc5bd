using Xamarin.Forms;

namespace SharedUI.Controls.Layouts
{
    /// <summary>
    /// Round frame of the given size in frameColor with the icon centred inside; without an icon
    /// the frame stays empty.
    /// </summary>
    public class RoundIconWithBorderLayout : Frame
    {
        public RoundIconWithBorderLayout(Color frameColor, FontImageSource icon, float heightRequest, float widthRequest)
        {
            HeightRequest = heightRequest;
            WidthRequest = widthRequest;
            CornerRadius = System.Math.Min(heightRequest, widthRequest) / 2;
            BorderColor = frameColor;
            BackgroundColor = frameColor;
            HasShadow = false;
            Padding = 0;
            IsClippedToBounds = true;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;

            Content = new Image
            {
                Source = icon,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
