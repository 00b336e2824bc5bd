// Stands in for AndroidDeviceInfo of Forms' Android platform: the screen of a common phone held
// upright (1080 x 1920 pixels at density 3, so 360 x 640 device-independent units).
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class HeadlessDeviceInfo : DeviceInfo
    {
        const double Density = 3.0;

        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / Density, PixelScreenSize.Height / Density);

        public override double ScalingFactor => Density;
    }
}
