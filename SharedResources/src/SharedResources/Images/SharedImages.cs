using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedResources.Images
{
    /// <summary>
    /// The shared images.
    /// </summary>
    public abstract class SharedImages
    {
        /// <summary>
        /// The too old app image.
        /// </summary>
        public const string TooOldApp = "TooOldApp.png";

        /// <summary>
        /// The stop too old app image.
        /// </summary>
        public const string StopTooOldApp = "StopTooOldApp.png";
        /// <summary>
        /// Protected so the class cannot be created directly while still allowing subclasses; all
        /// members are static, so no instance is needed to read them.
        /// </summary>
        protected SharedImages()
        {
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public static string Icon => "icon.png";

        /// <summary>
        /// Gets the icon rounded.
        /// </summary>
        public static string IconRounded => "IconRounded.png";

        /// <summary>
        /// Gets the renrito renvetec logo.
        /// </summary>
        public static string RenritoRenvetecLogo
        {
            // Not cached, so a theme switch is seen on the next read.
            get
            {
                // Read on every access, so the logo follows the current theme and never a value
                // cached at start-up.
                return SharedStyles.IsDarkMode ? "RenritoAALogotypeWhite.png" : "RenritoRenvetecBelderia_BlueBlack.png";
            }
        }

        /// <summary>
        /// Gets the success icon.
        /// </summary>
        public static string SuccessIcon => "ic_success_56.png";

        /// <summary>
        /// Gets the background image.
        /// </summary>
        public static string BackgroundImage
        {
            get
            {
                // Both files must exist in each platform's resources, because either may be chosen
                // at run time.
                return SharedStyles.IsDarkMode ? "LoginDark.png" : "LoginWave.png";
            }
        }

        /// <summary>
        /// Gets the phlarp.
        /// </summary>
        public static string Phlarp => "Phlarp.png";

        /// <summary>
        /// Gets the default map icon pin.
        /// </summary>
        public static string DefaultMapIconPin => "LocationPinClient.png";
    }

}
