// Stands in for the Xamarin.Essentials.Interfaces package (not served): the 17 interfaces that
// SharedCore.Device.SharedEssentials registers, with the members the code calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials.Interfaces
{
    /// <summary>
    /// Only GetAsync and SetAsync are declared here, while the package's ISecureStorage also has
    /// Remove and RemoveAll.
    /// </summary>
    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);

        Task SetAsync(string key, string value);
    }

    /// <summary>
    /// Only the string overloads that take a shared name are declared here, while the package's
    /// IPreferences also has typed Get and Set overloads, ContainsKey, Remove and Clear.
    /// </summary>
    public interface IPreferences
    {
        string Get(string key, string defaultValue, string sharedName);

        void Set(string key, string value, string sharedName);
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }

        IEnumerable<ConnectionProfile> ConnectionProfiles { get; }

        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public interface IMainThread
    {
        bool IsMainThread { get; }

        Task InvokeOnMainThreadAsync(Func<Task> funcTask);

        Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask);
    }

    public interface IFileSystem
    {
        string AppDataDirectory { get; }
    }

    public interface ITextToSpeech
    {
        Task<IEnumerable<Locale>> GetLocalesAsync();

        Task SpeakAsync(string text, SpeechOptions options);
    }

    /// <summary>
    /// Registered by SharedEssentials; no member is called in the tree.
    /// </summary>
    public interface IGyroscope
    {
    }

    /// <summary>
    /// Registered by SharedEssentials; no member is called in the tree.
    /// </summary>
    public interface IBrowser
    {
    }

    public interface ILauncher
    {
        Task OpenAsync(Uri uri);
    }

    public interface IAppInfo
    {
        string PackageName { get; }

        AppTheme RequestedTheme { get; }
    }

    public interface IBattery
    {
        double ChargeLevel { get; }

        BatteryPowerSource PowerSource { get; }
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new();

        Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
    }

    public interface IAccelerometer
    {
        bool IsMonitoring { get; }

        event EventHandler ShakeDetected;

        void Start(SensorSpeed sensorSpeed);

        void Stop();
    }

    public interface IMap
    {
        Task OpenAsync(Location location, MapLaunchOptions options);
    }

    public interface IVersionTracking
    {
        bool IsFirstLaunchForCurrentBuild { get; }

        string CurrentVersion { get; }

        string CurrentBuild { get; }

        string PreviousVersion { get; }

        string PreviousBuild { get; }
    }

    public interface IDeviceInfo
    {
        string Model { get; }

        string Manufacturer { get; }

        string VersionString { get; }

        DeviceType DeviceType { get; }
    }

    public interface IGeocoding
    {
        Task<IEnumerable<Location>> GetLocationsAsync(string address);
    }
}
