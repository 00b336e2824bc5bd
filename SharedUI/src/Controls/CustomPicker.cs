using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// The app's own picker type, so a platform renderer can give it the app look; it behaves as a
    /// plain Picker.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
