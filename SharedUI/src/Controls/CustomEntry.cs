using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// The app's own entry type, so a platform renderer can give it the app look; it behaves as a
    /// plain Entry.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
