using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// The app's own time picker type, so a platform renderer can give it the app look; it behaves
    /// as a plain TimePicker.
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
    }
}
