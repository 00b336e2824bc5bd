/*
 * Supplies the Android side of INativeImplementations: queries for Bluetooth support, the OS
 * build, memory, power and installer source, and actions that start system activities, send local
 * broadcasts, play a raw audio resource or end the process. Most queries fetch a system service or
 * PackageManager on each call and fall back to false, null or a placeholder when it is missing.
 * The lock fields persist on the instance, so a later call releases the lock that an earlier call
 * acquired. The static discoverable-mode TaskCompletionSource outlives the call that creates it,
 * and this class only creates or cancels it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.CurrentActivity;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Model;
using SharedCore;
using Xamarin.Essentials;
using SharedCore.Connection;
using SharedCore.Logging;
using Android.Runtime;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Media;
using AndroidX.LocalBroadcastManager.Content;

namespace RalriTra.Device
{
    public class NativeImplementations : INativeImplementations
    {
        /// <summary>
        /// Log tag for most messages here; the background-mode and dialer errors log under
        /// "DeviceNativeResources" instead.
        /// </summary>
        const string DEBUG_TAG = "NativeImplementations";

        /// <summary>
        /// Shared by all instances and tracks one pending discoverable request at a time;
        /// EnableBluetoothDiscoverableMode cancels an unfinished one before replacing it, and the
        /// task it returns is this source's task.
        /// </summary>
        public static TaskCompletionSource<bool> WaitForEnableBluetoothDiscoverableResponse { get; private set; }
        public bool IsServiceBound { get; private set; }
        
        public bool IsBluetoothClassicSupported()
        {
            // Virtual devices report no classic Bluetooth before PackageManager is consulted.
            if (SharedEssentials.GetDeviceInfo.DeviceType == Xamarin.Essentials.DeviceType.Virtual)
                return false;

            var packageManager = CrossCurrentActivity.Current.AppContext.PackageManager;
            if (packageManager == null)
                return false;

            return packageManager.HasSystemFeature(global::Android.Content.PM.PackageManager.FeatureBluetooth);
        }

        public bool IsBluetoothLESupported()
        {
            if (SharedEssentials.GetDeviceInfo.DeviceType == Xamarin.Essentials.DeviceType.Virtual)
                return false;

            int sdkVersion = (int)global::Android.OS.Build.VERSION.SdkInt;
            // Below API 21, BLE is reported as unsupported even if the hardware feature exists.
            if (sdkVersion < (int)BuildVersionCodes.Lollipop)
            {
                return false;
            }

            var packageManager = CrossCurrentActivity.Current.AppContext.PackageManager;
            if (packageManager == null)
                return false;

            return packageManager.HasSystemFeature(global::Android.Content.PM.PackageManager.FeatureBluetoothLe);
        }

        public bool IsBluetoothEnabled()
        {
            if (SharedEssentials.GetDeviceInfo.DeviceType == Xamarin.Essentials.DeviceType.Virtual)
                return false;

            // The adapter is queried only when the build's device name lacks "generic"; a missing
            // adapter counts as disabled.
            if (!global::Android.OS.Build.Device.GetValue().Contains("generic"))
            {
                var adapter = global::Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
                return adapter != null && adapter.IsEnabled;
            }

            return true; // Assume enabled for emulator
        }

        public OperatingSystemInformation GetOperatingSystem()
        {
            // SDKInt is the numeric API level, while SDK is the enum's ToString. That gives the
            // member name, such as "Q" for level 29, when the level is a defined BuildVersionCodes
            // member, and the digits otherwise.
            return new OperatingSystemInformation
            {
                Base = global::Android.OS.Build.VERSION.BaseOs.GetValue(),
                ReleaseVer = global::Android.OS.Build.VERSION.Release.GetValue(),
                Id = global::Android.OS.Build.Id.GetValue(),
                Incremental = global::Android.OS.Build.VERSION.Incremental.GetValue(),
                SDKInt = (int)global::Android.OS.Build.VERSION.SdkInt,
                SDK = global::Android.OS.Build.VERSION.SdkInt.ToString(),
                SecurityPatch = global::Android.OS.Build.VERSION.SecurityPatch.GetValue()
            };
        }

        public MemoryInformation GetMemoryInfo()
        {
            try
            {
                var memoryInfo = new global::Android.App.ActivityManager.MemoryInfo();
                var activityManager = (global::Android.App.ActivityManager)global::Android.App.Application.Context.GetSystemService(global::Android.App.Application.ActivityService);
                var runtime = global::Java.Lang.Runtime.GetRuntime();
                // Missing services, like any exception in the try block, yield null rather than
                // partly filled data.
                if (activityManager == null || runtime == null) return null;

                activityManager.GetMemoryInfo(memoryInfo);

                // Heap figures come from the Java runtime. UsedMemory is the allocated heap minus
                // its free part, so 64 MB allocated with 20 MB free gives 44 MB used.
                return new MemoryInformation
                {
                    AvailableSystemMemory = memoryInfo.AvailMem,
                    TotalSystemMemory = memoryInfo.TotalMem,
                    LowMemoryThreshold = memoryInfo.Threshold,
                    HeapCurrentSize = runtime.TotalMemory(),
                    HeapMaxSize = runtime.MaxMemory(),
                    AvailableHeap = runtime.FreeMemory(),
                    UsedMemory = (ulong)(runtime.TotalMemory() - runtime.FreeMemory()),
                    IsInLowMemoryMode = memoryInfo.LowMemory
                };
            }
            catch
            {
                return null;
            }
        }
        public BatteryInformation GetBatteryInfo()
        {
            try
            {
                var powerManager = (global::Android.OS.PowerManager)global::Android.App.Application.Context.GetSystemService(global::Android.App.Application.PowerService);
                // A missing PowerManager and any exception both end in null.
                if (powerManager == null)
                    return null;

                // The wake lock support check asks about the partial level, which is the same
                // level SetWakeLock creates.
                return new BatteryInformation
                {
                    IsDeviceIdle = powerManager.IsDeviceIdleMode,
                    IsIgnoringBatteryOptimize = powerManager.IsIgnoringBatteryOptimizations(global::Android.App.Application.Context.PackageName),
                    IsInPowerSavingMode = powerManager.IsPowerSaveMode,
                    IsInteractive = powerManager.IsInteractive,
                    IsSustainedPerformance = powerManager.IsSustainedPerformanceModeSupported,
                    IsWakeLockLevelSuppported = powerManager.IsWakeLockLevelSupported(WakeLockFlags.Partial)
                };
            }
            catch
            {
                //Ignore
            }

            return null;
        }

        /// <summary>
        /// Created lazily on the first SetWifiLock call that finds the Wi-Fi service, and reused
        /// afterwards.
        /// </summary>
        private global::Android.Net.Wifi.WifiManager.WifiLock wifiLock;
        public void SetWifiLock(bool state)
        {
            var wifiManager = (global::Android.Net.Wifi.WifiManager)global::Android.App.Application.Context.GetSystemService(global::Android.App.Application.WifiService);
            if (wifiManager != null)
            {
                // The lock object is created once and reused, so Release affects the lock acquired
                // by an earlier call.
                if (wifiLock == null)
                    wifiLock = wifiManager.CreateWifiLock(global::Android.Net.WifiMode.FullHighPerf,"WifiLockRenrito");
            }

            // If the service is unavailable now but a lock was created earlier, that lock is still
            // toggled.
            if(wifiLock != null)
            {
                // Without reference counting, one Release undoes any number of Acquire calls:
                // calling with true twice and then false once turns the lock off.
                wifiLock.SetReferenceCounted(false);
                if (state)
                {
                    wifiLock.Acquire();
                    Logger.Info(DEBUG_TAG, "WifiLock On");
                }
                else
                {
                    // Checking IsHeld makes turning off a lock that is not held a no-op.
                    if(wifiLock.IsHeld)
                    {
                        wifiLock.Release();
                        Logger.Info(DEBUG_TAG, "WifiLock Off");
                    }
                }
            }
        }

        private global::Android.OS.PowerManager.WakeLock wakeLock;
        /// <summary>
        /// Mirrors SetWifiLock for a partial wake lock, including the non-counted Acquire and
        /// Release, but logs nothing.
        /// </summary>
        public void SetWakeLock(bool state)
        {
            var powerManager = (global::Android.OS.PowerManager)global::Android.App.Application.Context.GetSystemService(global::Android.App.Application.PowerService);
            if (powerManager != null)
            {
                // Same pattern as the Wi-Fi lock: the partial wake lock is created once and
                // reused.
                if (wakeLock == null)
                    wakeLock = powerManager.NewWakeLock(global::Android.OS.WakeLockFlags.Partial, "RenritoPartialWakeLockTag");
            }

            if (wakeLock != null)
            {
                wakeLock.SetReferenceCounted(false);
                if (state)
                {
                    wakeLock.Acquire();
                }
                else
                {
                    if (wakeLock.IsHeld)
                    {
                        wakeLock.Release();
                    }
                }
            }
        }

        /// <summary>
        /// The start action goes out through LocalBroadcastManager, so only receivers registered in
        /// this process see it. SendBroadcast's result is not checked, so true only means no
        /// exception was thrown.
        /// </summary>
        public Task<bool> EnableBackgroundMode()
        {
            try
            {
				var request = new Intent(DalviDexBroadcastReceiverContract.REQUEST_SERVICE_START);
                LocalBroadcastManager.GetInstance(Android.App.Application.Context).SendBroadcast(request);
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $"DeviceNativeResources", 
                    $"Failed enable background-mode. Message: {ex} ", 
                    ex);
                
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Same as EnableBackgroundMode, but with the stop action.
        /// </summary>
        public Task<bool> DisableBackgroundMode()
        {
            try
            {
				var request = new Intent(DalviDexBroadcastReceiverContract.REQUEST_SERVICE_STOP);
                LocalBroadcastManager.GetInstance(Android.App.Application.Context).SendBroadcast(request);
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $"DeviceNativeResources",
                    $"Failed disable background-mode. Message: {ex} ",
                    ex);

                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }


        /// <summary>
        /// Virtual devices get false at once. Otherwise nbrOfSeconds goes into the intent as the
        /// requested discoverable duration, and the returned task finishes only when the static
        /// source is completed or is canceled by a later call.
        /// </summary>
        public Task<bool> EnableBluetoothDiscoverableMode(int nbrOfSeconds)
        {
            if (SharedEssentials.GetDeviceInfo.DeviceType == Xamarin.Essentials.DeviceType.Virtual)
                return Task.FromResult(false);

            try
            {
                // An unfinished earlier request is canceled, so its awaiting caller gets a
                // canceled task instead of being left pending.
                if (WaitForEnableBluetoothDiscoverableResponse != null && !WaitForEnableBluetoothDiscoverableResponse.Task.IsCompleted)
                {
                    WaitForEnableBluetoothDiscoverableResponse.SetCanceled();
                    WaitForEnableBluetoothDiscoverableResponse = null;
                }

                var intent = new global::Android.Content.Intent(
                    global::Android.Bluetooth.BluetoothAdapter.ActionRequestDiscoverable);

                intent.PutExtra(
                    global::Android.Bluetooth.BluetoothAdapter.ExtraDiscoverableDuration,
                    nbrOfSeconds);

                // A fresh source is created before the activity starts, so the task returned below
                // belongs to this request.
                WaitForEnableBluetoothDiscoverableResponse = new TaskCompletionSource<bool>();
                // Request code 40 from IntentRequestCodes lets the activity result for this
                // request be told apart.
                CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, (int)IntentRequestCodes.EnableBluetoothDiscoverable);
                return WaitForEnableBluetoothDiscoverableResponse.Task;
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $"{DEBUG_TAG}",
                    $"Failed to enabled Bluetooth discoverable. Message: {ex} ",
                    ex);
            }

            // Reached only when starting the request threw.
            return Task.FromResult(false);
        }

        public bool IsOverlayPermissionGranted() 
        {
            // API levels up to and including 23 are reported as granted without asking Settings.
            if ((int)global::Android.OS.Build.VERSION.SdkInt <= (int)global::Android.OS.BuildVersionCodes.M)
                return true;

            if(global::Android.Provider.Settings.CanDrawOverlays(CrossCurrentActivity.Current.AppContext))
            {
                Logger.Info($"{DEBUG_TAG}", "Overlay-permission already granted");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Start app-specefic setting page for managing overlay-permission
        /// </summary>
        /// <returns></returns>
        public Task<bool> EnableAppOverlays() 
        {
            // Tries this package's own overlay settings page first. If that throws, the general
            // overlay settings page opens, and an exception there propagates. True is returned
            // once a page is started, whatever the user chooses.
            try
            {
                Logger.Info(
                    $"{DEBUG_TAG}",
                    $"Attempting to open app-specefic setting page for Overlay-permission");

                var intent = new Intent(
                    global::Android.Provider.Settings.ActionManageOverlayPermission,
                    global::Android.Net.Uri.Parse("package:" + CrossCurrentActivity.Current.Activity.PackageName));

                CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, (int)IntentRequestCodes.EnableOverlayPermission);
            }
            catch (Exception)
            {
                Logger.Info(
                    $"{DEBUG_TAG}",
                    $"Unable to open app-specefic setting page, attempting to open generic");

                var intent = new Intent(
                    global::Android.Provider.Settings.ActionManageOverlayPermission);

                CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, (int)IntentRequestCodes.EnableOverlayPermission);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Checks only whether some activity can resolve a call intent for a placeholder number;
        /// nothing is dialed.
        /// </summary>
        public bool SupportPhoneDialer() 
        {
            var packageManager = CrossCurrentActivity.Current.AppContext.PackageManager;
            if (packageManager == null)
                return false;

            var intent = new Intent(
                global::Android.Content.Intent.ActionCall,
                global::Android.Net.Uri.Parse("tel:0000000000"));

            return intent.ResolveActivity(packageManager) != null;
        }

        /// <summary>
        //Start Phonedialer and insert phonenumber
        /// </summary>
        /// <returns></returns>
        public bool StartPhoneDialer(string phoneNumber)
        {
            try
            {
                var uri = global::Android.Net.Uri.Parse("tel: " + phoneNumber);
                var intent = new Intent(global::Android.Content.Intent.ActionCall, uri);
                // NewTask is required because the activity is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                global::Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $"DeviceNativeResources",
                    $"Failed to start PhoneDialer with phonenumber {phoneNumber.MaskWithHash()} Message: {ex}",
                    ex);

                return false;
            }

            return true;
        }

        public void ExitApplication()
        {
            // Blocks the calling thread for one second, then ends the process with status 0; no
            // code after this call runs.
            System.Threading.Thread.Sleep(1000);
            Java.Lang.JavaSystem.Exit(0);
        }

        /// <summary>
        /// Returns "Unknown" only when PackageManager is missing; otherwise it returns the
        /// installing package's name from the API that fits the SDK level.
        /// </summary>
        public string InstallerSourcePackageName()
        {
            var pm = Android.App.Application.Context.PackageManager;
            if (pm == null)
                return "Unknown";

            string packageName;
            var selfPackageName = Android.App.Application.Context.PackageName;
            
            // Above API 29 GetInstallSourceInfo is used, and older levels use
            // GetInstallerPackageName.
            if (Build.VERSION.SdkInt > BuildVersionCodes.Q)
            {
                packageName = pm.GetInstallSourceInfo(selfPackageName.GetValue()).InstallingPackageName.GetValue();
            }
            else
            {
                packageName = pm.GetInstallerPackageName(selfPackageName.GetValue()).GetValue();
            }
            return packageName;
        }

        public InstallationSourceType GetInstallationSourceType() 
        {
            // The installer name must match exactly: the Play Store package maps to Google_Play,
            // the debugging package to Debug, and anything else, including "Unknown", to Manual.
            switch(InstallerSourcePackageName())
            {
                case "com.renrito.developer.debugging":
                    return InstallationSourceType.Debug;
                case "com.android.vending":
                    return InstallationSourceType.Google_Play;
                default:
                    return InstallationSourceType.Manual;
            }
        }

        public string GetInstallationSourceName()
        {
            switch (GetInstallationSourceType())
            {
                case InstallationSourceType.Debug:
                    return "Debug";
                case InstallationSourceType.Google_Play:
                    return "GooglePlay";
                default:
                    // For Manual installs the lookup is repeated and the raw installer name is
                    // returned, with an empty string rather than "Unknown" when PackageManager is
                    // missing.
                    var pm = Android.App.Application.Context.PackageManager;
                    if (pm == null)
                        return string.Empty;

                    string packageName;
                    var selfPackageName = Android.App.Application.Context.PackageName;

                    if (Build.VERSION.SdkInt > BuildVersionCodes.Q)
                    {
                        packageName = pm.GetInstallSourceInfo(selfPackageName.GetValue()).InstallingPackageName.GetValue();
                    }
                    else
                    {
                        packageName = pm.GetInstallerPackageName(selfPackageName.GetValue()).GetValue();
                    }
                    return packageName;
            };
        }

        public void HideKeyboard()
        {
            Context context = CrossCurrentActivity.Current.Activity.ApplicationContext;
            if(context == null)
                return;

            var inputMethodManager = Android.Views.InputMethods.InputMethodManager.FromContext(context);
            // Each link to the decor view's window token may be null, and then a null token is
            // passed; ImplicitOnly leaves on screen a keyboard that was opened explicitly.
            inputMethodManager?.HideSoftInputFromWindow(CrossCurrentActivity.Current?.Activity?.Window?.DecorView?.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);
        }

        public async Task<bool> PlayAudio(string audioAsset)
        {
            var context = Android.App.Application.Context.ApplicationContext;
            // Resolves a raw resource of this package by lowercased name, so "Chime" and "chime"
            // play the same file.
            var uri = global::Android.Net.Uri.Parse("android.resource://" + Android.App.Application.Context.PackageName + "/raw/" + audioAsset.ToLower());
            
            if (context == null || uri == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to play sound! Context is null : {context == null} - Uri : {uri}");
                return false;
            }

            var player = new MediaPlayer();
            await player.SetDataSourceAsync(context, uri);
            player.Looping = false;
            // Both handlers are attached before PrepareAsync, so the Prepared event cannot be
            // missed. Playback starts at 0.9 volume once prepared, and the player is stopped and
            // released when playback completes.
            player.Prepared += (s, e) =>
            {
                player.SetVolume(0.9f, 0.9f);
                player.Start();
            };
            player.Completion += (s, e) =>
            {
                player.Stop();
                player.Release();
                player = null;
            };

            player.PrepareAsync();
            // True is returned as soon as preparation begins, before any sound plays.
            return true;
        }

        public Task OpenAppInStore(string storeUrl)
        {
            var packageName = Android.App.Application.Context.PackageName;

            try
            {
                var intent = new Intent(
                    Intent.ActionView,
                    Android.Net.Uri.Parse("market://details?id=" + packageName));

                intent.SetPackage("com.android.vending");
                intent.SetFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                var intent = new Intent(
                    Intent.ActionView,
                    Android.Net.Uri.Parse(storeUrl));

                // Like the Play Store intent, NewTask is set because this starts from the
                // application context.
                intent.SetFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Request codes passed to StartActivityForResult, so results for different requests can be
        /// told apart.
        /// </summary>
        public enum IntentRequestCodes
        {
            EnableBluetoothDiscoverable = 40,
            UninstallOldApp = 42,
            EnableOverlayPermission = 47
        }
    }
}
