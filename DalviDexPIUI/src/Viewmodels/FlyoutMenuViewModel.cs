using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SharedCore;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedUI;
using SharedUI.Controls.InformationSegments;
using SharedUI.Helpers;
using SharedUI.Navigation;
using SharedUI.Pages;
using SharedUI.PopUp;
using SharedUI.ViewModels;
using SharedResources.Resources;
using TellaRen;
using DalviDex.AssistedLiving.Settings;
using DalviDexPIUI.Pages;
using DalviDexSharedUI.Appearance;
using DalviDexSharedUI.Helpers;
using DalviDexSharedUI.Pages;
using DalviDexPIUI.Viewmodels;

namespace DalviDexPIUI.ViewModels
{
    /// <summary>
    /// The viewmodel for the Flyout menu.
    /// </summary>
    public class FlyoutMenuViewModel : SharedFlyoutMenuViewModel<RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = "FlyoutMenuViewModel";

        private readonly bool isAndroidDevice;
        private bool showUpgradeSegment = true;

        /// <summary>
        /// Gets or sets whether to show the about segment.
        /// </summary>
        public bool ShowAboutSegment { get; set; } = true;      // Setting this to false will hide the about segment

        /// <summary>
        /// The constructor for the flyout menu viewmodel.
        /// </summary>
        /// <param name="navigation">The navigation interface</param>
        /// <param name="core">The core</param>
        public FlyoutMenuViewModel(INavigationService navigation, RenritoPhoneCoreApi core)
            : base (navigation, core, string.Empty)
        {
            // Compared once here, so the help-a-friend visibility check never re-queries the
            // platform.
            this.isAndroidDevice = Device.RuntimePlatform.Equals("Android");
            // Subscribing to a static app object keeps this view model reachable until Dispose
            // unsubscribes it.
            PIUI.Current.AppStateChangedEvent += this.OnAppStateChanged;
            this.UpgradeCommand = new Command(() =>
            {
                // Each command starts its task without awaiting it; ForgetOrThrow takes over
                // whatever the task ends with, so the command handler itself returns at once.
                SharedUI.Helpers.Common.CheckSoftwareUpdate(navigation, core).ForgetOrThrow();
            });
            this.HelpAFriendCommand = new Command(() => this.HelpAFriend().ForgetOrThrow());
            this.HelpAFriendInfoCommand = new Command(this.HelpAFriendInfo);
            this.AboutCommand = new Command(() => this.About().ForgetOrThrow());
            this.ShowVideoListCommand = new Command(() => this.ShowVideoList().ForgetOrThrow());
        }

        /// <summary>
        /// Gets or sets the command to upgrade the software.
        /// </summary>
        public ICommand UpgradeCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to exchange the PI.
        /// </summary>
        public ICommand HelpAFriendCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for information about exchanging the PI.
        /// </summary>
        public ICommand HelpAFriendInfoCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to show information about the application.
        /// </summary>
        public ICommand AboutCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to show the list of videos.
        /// </summary>
        public Xamarin.Forms.Command ShowVideoListCommand { get; set; }

        /// <summary>
        /// Gets or sets whether the software upgrade row should be visible.
        /// </summary>
        /// <remarks>
        /// Take into consideration whether the software was installed from the store or side-loaded.
        /// </remarks>
        public bool ShowUpgradeSegment
        {
            // Both the stored flag and the install source must allow it: only store and
            // isolated-store installs show the row, so setting true alone does not make it
            // visible. The install source is queried on every read, up to twice.
            get => this.showUpgradeSegment && (core.NativeImplementations.GetInstallationSourceType().Equals(InstallationSourceType.Store) || core.NativeImplementations.GetInstallationSourceType().Equals(InstallationSourceType.IsolatedStore));
            // SetProperty raises the change for the stored flag; a change in install source alone
            // raises nothing.
            set => this.SetProperty(ref this.showUpgradeSegment, value);
        }

        /// <summary>
        /// Gets whether the help a friend segment should be visible.
        /// </summary>
        public bool ShowHelpAFriendSegment => this.isAndroidDevice && this.core.CoreInfo?.SystemLockProtocol != SystemLockProtocols.SLP_None;

        /// <summary>
        /// Always loads the logged-out header image, whatever the login state.
        /// </summary>
        public ImageSource HeaderImageSource
        {
            get => SharedControls.LoadImageSource(DalviDexSharedImages.HcFlyoutLoggedOut);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Without this unsubscribe the static event would keep this instance alive and keep
            // raising property changes after disposal.
            PIUI.Current.AppStateChangedEvent -= this.OnAppStateChanged;
        }

        private async Task About()
        {
            AboutPage page = new AboutPage();
            // The page is initialized before it is pushed so it is ready when first shown.
            await page.InitializePage();
            await this.navigation.PushModalAsync(page);
        }

        /// <summary>
        /// Called when the app state changes (such as going to the background)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">current app state</param>
        private void OnAppStateChanged(object sender, AppState e)
        {
            // Only Active does any work; Background and Terminating are listed so they are not
            // logged as unexpected.
            switch (e)
            {
                case AppState.Active:
                    // This is here to causes the help a friend segment to be hidden if the check for unlocking procedures completed after this view model was constructed
                    this.OnPropertyChanged(nameof(this.ShowHelpAFriendSegment));
                    break;
                case AppState.Background:
                    break;
                case AppState.Terminating:
                    break;
                default: Logger.Info(DEBUG_TAG, $"Unexpected AppState enum value: {e}"); break;
            }
        }

        private void HelpAFriendInfo(object parameter)
        {
            // The two help lines are separated by a blank line; the failure tag names this method.
            this.navigation.ShowAlert(this.navigation.CurrentPage, $"{SharedResource.TextHelpAFriendLine1}{Environment.NewLine}{Environment.NewLine}{SharedResource.TextHelpAFriendLine2}", SharedResource.TextBluetoothAddress).ForgetOrThrow(nameof(this.HelpAFriendInfo));
        }

        private async Task HelpAFriend()
        {
            HelpMyFriendPage page = new HelpMyFriendPage();
            await this.navigation.PushPopupAsync(page);
        }

        private async Task ShowVideoList()
        {
            var actionsheet = new ActionsheetPopupPage(SharedResource.TextInstructionVideos, UiConstants.CrossIconString);
            // The command parameter is the video id handed to ShowInstructionVideo; anything other
            // than a string there is ignored.
            var video1 = new ActionsheetSegment(SharedResource.TextHowToUse, this.ShowInstructionVideo) { CommandParameter = "ruD8KNUcYso" };
            var video2 = new ActionsheetSegment(SharedResource.TextIfYouReceiveAnErrorMessage, this.ShowInstructionVideo) { CommandParameter = "Peehi7uL1po" };
            actionsheet.AddSegment(video1);
            actionsheet.AddSegment(video2);

            // The flyout is closed before the action sheet is pushed.
            SharedAppUI.Current.FlyoutPage.IsPresented = false;
            await this.navigation.PushActionsheetAsync(actionsheet);
        }

        private async Task ShowInstructionVideo(object parameter)
        {
            // A null or non-string parameter does nothing, with no error or log.
            if (parameter is string videoId)
            {
                var vm = new YouTubeViewModel(this.navigation, this.core, videoId);
                // The view model is initialized before the page that uses it is built.
                await vm.Init();

                var youTubePage = new YouTubePage(vm);
                await youTubePage.InitializePage();
                await this.navigation.PushModalAsync(youTubePage);
            }
        }
    }
}
