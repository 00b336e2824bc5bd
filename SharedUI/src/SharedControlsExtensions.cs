using Xamarin.Forms;

namespace SharedUI
{
    /// <summary>
    /// Lets an image file name load itself: "name.png".LoadImage2(128, 128).
    /// </summary>
    public static class SharedControlsExtensions
    {
        public static Image LoadImage2(this string renritoImage, double requestHeight = 0, double requestWidth = 0)
            => SharedControls.LoadImage2(renritoImage, requestHeight, requestWidth);
    }
}
