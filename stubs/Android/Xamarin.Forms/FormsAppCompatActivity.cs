// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity of Forms' Android platform:
// the activity that hosts a Forms Application. LoadApplication makes the application the current
// one; when the activity starts, the application starts (its OnStart), when it stops (the app goes
// behind another app), the application sleeps (OnSleep), and when it restarts, it resumes (OnResume).
namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            HeadlessPlatform.LoadApplication(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            application?.SendResume();
        }
    }
}
