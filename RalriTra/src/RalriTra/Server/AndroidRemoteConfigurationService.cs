/*
 * Reads Firebase Remote Config values for the shared core's IRemoteConfigurationService.
 * FetchAndActivate loads the bundled XML defaults once per instance, then fetches and activates
 * server values; each getter can run that cycle first when resync is true, then reads the
 * currently active value from the shared FirebaseRemoteConfig singleton.
 */
using Android.Gms.Extensions;
using Firebase.RemoteConfig;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server.Interfaces;
using System.Threading.Tasks;
using RalriTra;

namespace RalriTra.Server
{
    public class AndroidRemoteConfigurationService : IRemoteConfigurationService
    {
        private bool isInitialized;

        /// <summary>
        /// DEBUG_TAG is used for console log debugging.
        /// </summary>
        private const string DEBUG_TAG = nameof(AndroidRemoteConfigurationService);

        public AndroidRemoteConfigurationService() : base()
        {
        }

        public async Task FetchAndActivate()
        {
            if (!isInitialized)
            {
                Logger.Debug(DEBUG_TAG, "Initialzing...");
                // The flag is set before the defaults are awaited, so a call arriving meanwhile
                // goes straight to fetching, and defaults are not loaded again if that first load
                // throws.
                isInitialized = true;
                // Firebase
                await FirebaseRemoteConfig.Instance.SetDefaultsAsync(Resource.Xml.RemoteConfigDefaults);
            }

            await FirebaseRemoteConfig.Instance.FetchAsync();

            // Fetched values reach the getters only after activation; fetching alone leaves the
            // previously active values in place.
            await FirebaseRemoteConfig.Instance.Activate();
        }


        public async Task<bool> GetBoolValue(string key, bool resync = false)
        {
            if (resync)
            {
                await FetchAndActivate();
            }
            return FirebaseRemoteConfig.Instance.GetBoolean(key);
        }

        public async Task<T?> GetValue<T>(string key, bool resync = false) where T : class, new()
        {
            if (resync)
            {
                await FetchAndActivate();
            }
            var obj = FirebaseRemoteConfig.Instance.GetString(key);
            return JsonHelper.DeserializeObject<T>(obj);
        }

        public async Task<string> GetValue(string key, bool resync = false)
        {
            if (resync)
            {
                await FetchAndActivate();
            }
            return FirebaseRemoteConfig.Instance.GetString(key);
        }
    }
}
