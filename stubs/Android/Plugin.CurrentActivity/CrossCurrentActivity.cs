// Stands in for Plugin.CurrentActivity (not served): CrossCurrentActivity.Current gives the app's
// context and, once Init was called from an activity, the activity in front (kept up to date as
// activities are created or brought to the front).
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        static readonly CurrentActivityImplementation current = new CurrentActivityImplementation();

        public static ICurrentActivity Current => current;

        internal static void Track(Activity activity)
        {
            current.Track(activity);
        }

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            bool tracking;

            public Activity Activity { get; set; }

            public Context AppContext => Application.Context;

            public void Init(Activity activity, Bundle bundle)
            {
                tracking = true;
                Activity = activity;
            }

            public void Track(Activity activity)
            {
                if (tracking)
                {
                    Activity = activity;
                }
            }
        }
    }
}
