using System.ComponentModel;
using System.Runtime.CompilerServices;
using SharedCore.Analytics;
using SharedCore.Logging;
using SharedCore.Nfc;
using Xamarin.Forms;

namespace SharedCore.NFC
{
    /// <summary>
    /// The app's view of the platform NFC reader (INativeNfcManager). A platform without one
    /// reports NFC as not available.
    /// </summary>
    public class NfcManager : INotifyPropertyChanged
    {
        private const string DEBUG_TAG = "NfcManager";

        private readonly IAnalytics analytics;
        private readonly INativeNfcManager nativeNfcManager;
        private bool isActivated;

        public NfcManager(IAnalytics analytics)
        {
            this.analytics = analytics;
            nativeNfcManager = DependencyService.Get<INativeNfcManager>();
            if (nativeNfcManager == null)
            {
                Logger.Info(DEBUG_TAG, "No native NFC manager on this platform");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsAvailable => nativeNfcManager?.IsAvailable ?? false;

        public bool IsEnabled => nativeNfcManager?.IsEnabled ?? false;

        public bool SupportsBackgroundNFCScan => nativeNfcManager?.SupportsBackgroundNFCScan ?? false;

        /// <summary>
        /// Set while a request wants NFC tags (e.g. a YubiKey login); the pages show their NFC scan
        /// button meanwhile.
        /// </summary>
        public bool IsActivated
        {
            get => isActivated;
            set
            {
                if (isActivated == value)
                {
                    return;
                }

                isActivated = value;
                Logger.Debug(DEBUG_TAG, $"NFC scanning activated: {value}");
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsBackgroundNFCScanActivated));
            }
        }

        /// <summary>
        /// True while NFC is activated; a device that cannot scan in the background then needs a
        /// scan started by hand.
        /// </summary>
        public bool IsBackgroundNFCScanActivated => IsActivated;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
