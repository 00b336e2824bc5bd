using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// The app's own date picker type, so a platform renderer can give it the app look; it behaves
    /// as a plain DatePicker.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
    }
}
