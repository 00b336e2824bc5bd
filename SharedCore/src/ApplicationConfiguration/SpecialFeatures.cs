/*
 * Derives a feature level from the stored customer name and exposes it as bindable flags,
 * recomputing it whenever the CustomerName core setting changes. The level gates extras:
 * occasional spoken Swedish lines at login and logout, and a shake-to-speak accelerometer
 * listener, all on the Friday level. Each level change raises PropertyChanged for Level and for
 * both derived flags.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using static SharedCore.Device.SharedEssentials;
using SharedCore.Helpers;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using Xamarin.Essentials;

namespace SharedCore.ApplicationConfiguration
{
    /// <summary>
    /// Member order matters: SpecialFeaturesEnabled uses &gt;=, so FridayFun and Elevated both
    /// count as enabled.
    /// </summary>
    internal enum SpecialFeatuersLevel
    {
        Disabled,
        Enabled,
        FridayFun,
        Elevated
    }

    public class SpecialFeatures : INotifyPropertyChanged
    {
        private readonly ISettingsManager settings;
        
        public SpecialFeatures(ISettingsManager settingsManager)
        {
            settings = settingsManager;
            settings.CoreSettingChanged += Settings_CoreSettingChanged;

            SetSpecialFeaturesLevel();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool SpecialFeaturesEnabled => Level >= SpecialFeatuersLevel.Enabled;

        public bool SpecialFeaturesElevated => Level == SpecialFeatuersLevel.Elevated;

        private SpecialFeatuersLevel level;
        internal SpecialFeatuersLevel Level
        {
            get => this.level;
            private set
            {
                // Only a real change raises notifications, and the derived flags are announced
                // after Level itself.
                if (SetProperty(ref this.level, value))
                {
                    OnPropertyChanged(nameof(SpecialFeaturesEnabled));
                    OnPropertyChanged(nameof(SpecialFeaturesElevated));
                }
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string property = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Returns false and raises nothing when the value is unchanged, which keeps repeated
            // sets quiet.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The checks run in order: a name matching the first group never reaches the elevated
        /// check, and null, empty or unmatched names fall through to Disabled. For example, a name
        /// ending in --EnableSpecialFeatures gives FridayFun on a local-time Friday and Enabled on
        /// any other day.
        /// </summary>
        private void SetSpecialFeaturesLevel()
        {
            var customerName = settings.GetCoreSetting<string>(SharedSettingTypes.CustomerName);

            if (!string.IsNullOrEmpty(customerName))
            {
                if(customerName.StartsWith("Catwalk", StringComparison.OrdinalIgnoreCase) ||
                   customerName.StartsWith("TestEnv", StringComparison.OrdinalIgnoreCase) ||
                   customerName.EndsWith("--EnableSpecialFeatures", StringComparison.OrdinalIgnoreCase))
                {
                    if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)
                    {
                        Level = SpecialFeatuersLevel.FridayFun;

                        // Runs without being awaited, so the constructor and the setting handler
                        // stay synchronous.
                        OnFriday().ForgetOrThrow(nameof(SetSpecialFeaturesLevel));
                        return;
                    }

                    Level = SpecialFeatuersLevel.Enabled;

                    return;
                }

                if (customerName.StartsWith("Team Garvibex", StringComparison.OrdinalIgnoreCase))
                {
                    Level = SpecialFeatuersLevel.Elevated;
                    return;
                }
            }

            Level = SpecialFeatuersLevel.Disabled;
        }

        /// <summary>
        /// Every other setting is ignored; the level is recomputed only when CustomerName changes.
        /// </summary>
        private Task Settings_CoreSettingChanged(CoreSettingType eventArgs)
        {
            if (eventArgs == SharedSettingTypes.CustomerName)
            {
                SetSpecialFeaturesLevel();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Yields a new colour on every read, with each channel drawn from SecureRandom using 0 and
        /// byte.MaxValue as the bounds.
        /// </summary>
        public Xamarin.Forms.Color RandomColor => Xamarin.Forms.Color.FromRgb(SecureRandom.RandomInt32(0, byte.MaxValue), SecureRandom.RandomInt32(0,byte.MaxValue), SecureRandom.RandomInt32(0, byte.MaxValue));

        public async Task OnLoginWelcome()
        {
            // Speaks only when the random draw is exactly 50 and the level is FridayFun, so most
            // logins stay silent.
            if (SecureRandom.RandomInt32(0, 100) != 50)
                return;

            if (Level != SpecialFeatuersLevel.FridayFun)
                return;

            var lines = new [] { "Välkommen", "Nu var det fredag" };
            var options = new SpeechOptions();

            // Locale stays null when no Swedish locale is available.
            options.Locale = (await GetTextToSpeech.GetLocalesAsync()).FirstOrDefault(x => x.Language == "sv");

            await GetTextToSpeech.SpeakAsync(lines[SecureRandom.RandomInt32(0, lines.Length - 1)], options).ConfigureAwait(false);
        }

        public async Task OnLogoutGoodBye()
        {
            // Uses the same odds and the same level gate as OnLoginWelcome.
            if (SecureRandom.RandomInt32(0, 100) != 50)
                return;

            if (Level != SpecialFeatuersLevel.FridayFun)
                return;

            var lines = new [] { "Hej då", "Ska du åka hem?", "Glöm inte släcka och låsa" };
            var options = new SpeechOptions();

            options.Locale = (await GetTextToSpeech.GetLocalesAsync()).FirstOrDefault(x => x.Language == "sv");

            await GetTextToSpeech.SpeakAsync(lines[SecureRandom.RandomInt32(0, lines.Length - 1)], options).ConfigureAwait(false);
        }

        private async Task OnFriday()
        {
            await SpeakOnShake();
        }

        /// <summary>
        /// Acts as a toggle. With the level at FridayFun and the sensor idle, it subscribes and
        /// starts sampling at Game speed. If the sensor is already monitoring, it unsubscribes and
        /// stops, whatever the level.
        /// </summary>
        private Task SpeakOnShake()
        {
            if (Level == SpecialFeatuersLevel.FridayFun && !GetAccelerometer.IsMonitoring)
            {
                GetAccelerometer.ShakeDetected += Accelerometer_ShakeDetected;
                GetAccelerometer.Start(SensorSpeed.Game);
            }
            else if (GetAccelerometer.IsMonitoring)
            {
                GetAccelerometer.ShakeDetected -= Accelerometer_ShakeDetected;
                GetAccelerometer.Stop();
            }

            return Task.CompletedTask;
        }

        private async void Accelerometer_ShakeDetected(object sender, EventArgs e)
        {
            // The sensor stays off while speaking, so further shakes cannot start overlapping
            // speech. It restarts at Game speed after SpeakAsync finishes.
            GetAccelerometer.Stop();

            var lines = new[] { "Sluta!", "Sluta genast!", "Håll mig stilla", "Du måste vara snäll", "Nu blir jag snart arg!", "Sluta skaka mig", "Hjälp", "Sluta! Jag blir yr!", "Heja Garvibex", "Äntligen fredag!" };
            var options = new SpeechOptions();

            options.Locale = (await GetTextToSpeech.GetLocalesAsync()).FirstOrDefault(x => x.Language == "sv");

            await GetTextToSpeech.SpeakAsync(lines[SecureRandom.RandomInt32(0, lines.Length - 1)], options).ConfigureAwait(false);

            GetAccelerometer.Start(SensorSpeed.Game);
        }
    }
}
