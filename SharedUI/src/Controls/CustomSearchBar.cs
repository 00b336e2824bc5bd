using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// The app's own search bar type, so a platform renderer can give it the app look; it behaves
    /// as a plain SearchBar.
    /// </summary>
    public class CustomSearchBar : SearchBar
    {
    }
}
