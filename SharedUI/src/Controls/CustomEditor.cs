using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// The app's own editor type, so a platform renderer can give it the app look; it behaves as a
    /// plain Editor.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}
