// Stands in for the Xamarin.Essentials.Implementation classes of the Xamarin.Essentials.Interfaces
// package (not served) that reach the user or the sensors: main thread, launcher, browser, map,
// text to speech, accelerometer, gyroscope, geocoding. On this headless machine what would be
// shown or spoken is written to the console. The served Xamarin.Essentials statics throw on
// net10.0, so nothing here forwards to them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    /// <summary>
    /// The main thread is the one of the Xamarin.Forms platform; before the platform is set up the
    /// calling thread is taken as the main thread.
    /// </summary>
    public class MainThreadImplementation : IMainThread
    {
        private static bool HasFormsPlatform
        {
            get
            {
                try
                {
                    return Xamarin.Forms.Device.PlatformServices != null;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }

        public bool IsMainThread => !HasFormsPlatform || !Xamarin.Forms.Device.IsInvokeRequired;

        public Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return IsMainThread ? funcTask() : Xamarin.Forms.Device.InvokeOnMainThreadAsync(funcTask);
        }

        public Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            return IsMainThread ? funcTask() : Xamarin.Forms.Device.InvokeOnMainThreadAsync(funcTask);
        }
    }

    public class LauncherImplementation : ILauncher
    {
        public Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[Launcher] Open {uri}");
            return Task.CompletedTask;
        }
    }

    public class BrowserImplementation : IBrowser
    {
    }

    /// <summary>
    /// Opens a geo: URI of the location through the launcher, as the map apps of a phone are
    /// started.
    /// </summary>
    public class MapImplementation : IMap
    {
        public Task OpenAsync(Location location, MapLaunchOptions options)
        {
            var coordinates = string.Format(CultureInfo.InvariantCulture, "{0},{1}", location.Latitude, location.Longitude);
            var label = string.IsNullOrEmpty(options?.Name) ? string.Empty : $"({Uri.EscapeDataString(options.Name)})";

            return new LauncherImplementation().OpenAsync(new Uri($"geo:{coordinates}?q={coordinates}{label}"));
        }
    }

    /// <summary>
    /// No speech engine on this machine: no voices, and what would be spoken is written out.
    /// </summary>
    public class TextToSpeechImplementation : ITextToSpeech
    {
        public Task<IEnumerable<Locale>> GetLocalesAsync()
        {
            return Task.FromResult(Enumerable.Empty<Locale>());
        }

        public Task SpeakAsync(string text, SpeechOptions options)
        {
            Console.WriteLine($"[TextToSpeech] {text}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// This machine has no motion sensor: monitoring starts and stops, and no shake is detected.
    /// </summary>
    public class AccelerometerImplementation : IAccelerometer
    {
        private static bool isMonitoring;

        public bool IsMonitoring => isMonitoring;

        public event EventHandler ShakeDetected;

        public void Start(SensorSpeed sensorSpeed)
        {
            isMonitoring = true;
        }

        public void Stop()
        {
            isMonitoring = false;
        }
    }

    public class GyroscopeImplementation : IGyroscope
    {
    }

    /// <summary>
    /// No geocoding service is reachable from this machine.
    /// </summary>
    public class GeocodingImplementation : IGeocoding
    {
        public Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            throw new FeatureNotSupportedException("No geocoding service is available on this machine.");
        }
    }
}
