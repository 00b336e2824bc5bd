/*
 * Sets up the app's root UI and ties app lifecycle events to the core. The constructor builds a
 * splash page, wraps it as the detail of a flyout page and makes that flyout the main page. Going
 * to sleep marks the core as sleeping and records the local time, then asks the core to prepare
 * for suspension. Any failure is only logged. Resuming clears both values.
 */
using System;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedUI.Pages;
using TellaRen;
using TellaRen.Exceptions;
using TellaRen.Request;
using TellaRen.Response;
using DalviDexPIUI;
using DalviDexPIUI.Pages;
using DalviDexPIUI.Pages.Flyout;
using DalviDexSharedUI;
using Xamarin.Forms;

namespace DalviDexPIUI
{
    public class PIUI : AbstractDalviDexSharedUI
    {
        private const string DEBUG_TAG = "PIUI";

        /// <summary>
        /// Casts the shared current app UI to this type and throws InvalidCastException when it is
        /// null or of another type.
        /// </summary>
        public static PIUI Current => SharedUI.SharedAppUI.Current as PIUI ?? throw new InvalidCastException();

        public static bool AllowUICleanUp { get; set; } = true;

        public PIUI(RenritoPhoneCoreApi api) : base(api)
        {
            var page = new SplashPage();

            // The page is initialized before it is handed to the flyout page.
            page.InitializePage();

            FlyoutPage = new PIFlyoutPage(new Page(), page);

            MainPage = FlyoutPage;
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Because this is async void, every exception is caught inside so none escapes the
        /// lifecycle callback. The sleep flag and timestamp are set before the await, so they are
        /// in place even if preparation fails or is still running.
        /// </summary>
        protected override async void OnSleep()
        {
            base.OnSleep();
            Core.IsInSleep = true;
            Core.EnteredSleepAt = SharedCore.Time.TimeManager.GetUnverifiedTimeLocal();
            try
            {
                await Core.ProcessRequest<PrepareForSuspensionRequest, PrepareForSuspensionResponse>(new PrepareForSuspensionRequest());
            }
            catch (Exception e)
            {
                // Known core exceptions are logged at info level with their error code. Anything
                // else is logged as an error with the full exception.
                if (e is TellaRenException coreEx)
                {
                    Logger.Info(DEBUG_TAG, $"Unable to prepare app for suspension, due to: {coreEx.GetEnumErrorCode()}");
                }
                else if (e is SharedCoreException sharedCoreException)
                {
                    Logger.Info(DEBUG_TAG, $"Unable to prepare app for suspension, due to: {sharedCoreException.GetEnumErrorCode()}");
                }
                else
                {
                    Logger.Error(DEBUG_TAG, $"Unable to prepare app for suspension, due exception: {e}", e);
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            Core.IsInSleep = false;
            Core.EnteredSleepAt = null;
        }

        /// <summary>
        /// Tapping the NFC icon does nothing in this app.
        /// </summary>
        public override Task NfcIconTapped()
        {
            return Task.CompletedTask;
        }
    }
}
