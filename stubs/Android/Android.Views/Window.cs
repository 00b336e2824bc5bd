// Stands in for the Android API (Mono.Android): Android.Views.Window and View, as far as the app
// reads them (the window token of an activity's decor view), and the input method manager of
// Android.Views.InputMethods; there is no soft keyboard here, so there is none to hide.
using Android.Content;
using Android.OS;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        internal Window()
        {
        }

        public View DecorView { get; } = new View();
    }

    public class View : Java.Lang.Object
    {
        internal View()
        {
        }

        public IBinder WindowToken { get; } = new Binder();
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        ImplicitOnly = 1
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        static readonly InputMethodManager manager = new InputMethodManager();

        InputMethodManager()
        {
        }

        public static InputMethodManager FromContext(Context context)
        {
            return manager;
        }

        /// <summary>
        /// False: no soft keyboard is shown here.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            return false;
        }
    }
}
