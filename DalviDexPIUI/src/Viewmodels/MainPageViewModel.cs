using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using SharedCore;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedUI;
using SharedUI.Popup;
using SharedUI.ViewModels;
using SharedResources.Resources;
using TellaRen;
using DalviDexSharedUI;

namespace DalviDexPIUI.ViewModels
{
    /// <summary>
    /// The viewmodel for the PI.
    /// </summary>
    public class MainPageViewModel : BaseViewModel<RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = "MainPageViewModel";

        private bool hasAskedForPermissions;
        /// <summary>
        /// Shown until the core sends its first status update.
        /// </summary>
        private string statusText = SharedResource.TextPiIsReadyGotoPartnerApp;

        /// <summary>
        /// The constructor for the viewmodel.
        /// </summary>
        public MainPageViewModel()
            : base(PIUI.Current.NavigationService, AbstractDalviDexSharedUI.Core, string.Empty)
        {
            // Every core status message replaces the status text; the cancel flag and progress
            // value are not used.
            this.core.CoreStatusUpdate += this.Core_CoreStatusUpdate;
        }

        /// <summary>
        /// Gets or sets the text shown above the view.
        /// </summary>
        public string StatusText
        {
            get => this.statusText;
            set => this.SetProperty(ref this.statusText, value);
        }

        /// <summary>
        /// Check if the app has overlay permissions.
        /// </summary>
        /// <returns>Task</returns>
        public async Task CheckForOverlayPermission()
        {
            // The popup is offered at most once per view model instance, even if the permission is
            // still missing afterwards.
            if (!DependencyService.Get<INativeImplementations>().IsOverlayPermissionGranted() && !this.hasAskedForPermissions)
            {
                // Set before any await so a second call made while the popup is open does not show
                // it again.
                this.hasAskedForPermissions = true;
                // Step numbers are counted rather than fixed because the Android 11 step is
                // optional: with it the steps run 1 to 4, without it 1 to 3.
                var stepNumber = 1;

                FormattedString message = new FormattedString();
                message.Spans.Add(new Span() { Text = $"{SharedResource.TextPIOverlayPermissionPart1}{Environment.NewLine}{Environment.NewLine}" });
                message.Spans.Add(new Span() { Text = $"{stepNumber++}. ", FontAttributes = FontAttributes.Bold });
                message.Spans.Add(new Span() { Text = $"{SharedResource.TextPIOverlayPermissionPart2}{Environment.NewLine}{Environment.NewLine}" });

                // if Android, add extra step for Android 11+/API 30+.
                if (Device.RuntimePlatform == "Android" && AbstractDalviDexSharedUI.Core.NativeImplementations.GetOperatingSystem().SDKInt > 29)
                {
                    message.Spans.Add(new Span() { Text = $"{stepNumber++}. ", FontAttributes = FontAttributes.Bold });
                    message.Spans.Add(new Span() { Text = $"{SharedResource.TextPIOverlayPermissionPart3}{Environment.NewLine}{Environment.NewLine}" });
                }

                message.Spans.Add(new Span() { Text = $"{stepNumber++}. ", FontAttributes = FontAttributes.Bold });
                message.Spans.Add(new Span() { Text = $"{SharedResource.TextPIOverlayPermissionPart4}{Environment.NewLine}{Environment.NewLine}" });

                message.Spans.Add(new Span() { Text = $"{stepNumber++}. ", FontAttributes = FontAttributes.Bold });
                message.Spans.Add(new Span() { Text = $"{SharedResource.TextPIOverlayPermissionPart5}{Environment.NewLine}{Environment.NewLine}" });

                var messagePopup = new ShowMessagePopupPage(SharedResource.TextPIOverlayPermissionHeader, message, SharedResource.TextGoToSetting);
                // This await returns once the popup is pushed, not when it closes.
                await SharedAppUI.Current.NavigationService.PushPopupAsync(messagePopup);

                // We only want to continue from here once the popup is closed, so wait for the popup to be closed in a new thread, so that we do not block the main thread.
                await Task.Run(() => messagePopup.WaitForPageToPop.WaitOne());

                // Runs only after the popup is closed, whichever way it was closed.
                await DependencyService.Get<INativeImplementations>().EnableAppOverlays();
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Stops core status updates from reaching a disposed view model.
            this.core.CoreStatusUpdate -= this.Core_CoreStatusUpdate;
        }

        private void Core_CoreStatusUpdate(string message, bool showCancel, int progress)
        {
            this.StatusText = message;
        }
    }
}
