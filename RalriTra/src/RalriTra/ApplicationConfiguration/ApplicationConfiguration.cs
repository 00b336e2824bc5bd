/*
 * Reads the app's device name, phone number, license key and auto-activation settings from Android
 * managed app restrictions, and reads a bundled license key from a JSON asset. The string and bool
 * lookups follow one pattern. They fetch the RestrictionsManager from the current app context and
 * prefer a value present in ApplicationRestrictions. Otherwise they scan the manifest restriction
 * entries for the key, and fall back to empty or false. Nothing is cached between calls.
 */
using Android;
using Android.OS;
using Java.Lang;
using Org.Json;
using Plugin.CurrentActivity;
using SharedCore.Helpers;
using SharedCore.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using _Logger = SharedCore.Logging.Logger;
using Context = Android.Content.Context;

namespace RalriTra.ApplicationConfiguration
{
    public class ApplicationConfiguration : SharedCore.ApplicationConfiguration.IApplicationConfiguration
    {
        private const string DEBUG_TAG = "AppConfiguration";

        /// <summary>
        /// Keys looked up both in the managed restrictions bundle and in the manifest restriction
        /// entries; the manifest comparison is plain ordinal string equality, so case must match
        /// exactly.
        /// </summary>
        private const string AUTO_ACTIVATION = "auto_activation";
        private const string DEVICE_NAME = "device_name";
        private const string DEVICE_PHONENUMBER = "device_phonenumber";
        private const string LICENSEKEY = "licensekey";

        public string GetBundledLicenseKey()
        {
            // Starts empty so every failure path still returns an empty string: a missing asset,
            // unparsable JSON or an absent key.
            string bundledLicenseKey = string.Empty;
            _Logger.Debug(DEBUG_TAG, "Loading bundled licensekey...");
            try
            {
                var json = ReadJsonFromFile(fileName: "application_data.dat");
                // org.json's GetString throws when the key is absent, so a file without licenseKey
                // ends in the catch block rather than the else branch below.
                bundledLicenseKey = json.GetString("licenseKey");
                if (!string.IsNullOrEmpty(value: bundledLicenseKey))
                {
                    // Masked so the full key never reaches the log.
                    _Logger.Debug(DEBUG_TAG, $"Bundled licensekey has been loaded: {bundledLicenseKey.MaskWithStars()}");
                }
                else
                {
                    _Logger.Debug(DEBUG_TAG, $"No bundled licensekey was found.");
                }
            }
            catch (System.Exception e)
            {
                _Logger.Error(DEBUG_TAG, $"Failed to load bundled licensekey. Exception: {e}", e);
            }

            return bundledLicenseKey;
        }

        public string GetDeviceNameConfiguration()
        {
            return GetStringConfiguration(key: DEVICE_NAME);
        }

        public string GetDevicePhonenumberConfiguration()
        {
            var value = GetStringConfiguration(key: DEVICE_PHONENUMBER);
            // A configured value failing IsValidPhonenumber is not passed on: callers get an empty
            // string, the same as when nothing is configured.
            if (value.IsValidPhonenumber())
            {
                return value;
            }
            else
            {
                _Logger.Error(DEBUG_TAG, $"Configuration contains invalid phonenumber: {value.MaskWithStars()}");
                return string.Empty;
            }
        }

        public string GetLicenseKeyConfiguration()
        {
            return GetStringConfiguration(key: LICENSEKEY);
        }

        public bool GetAutoActivationConfiguration()
        {
            return GetBoolConfiguration(key: AUTO_ACTIVATION);
        }

        private string GetStringConfiguration(string key)
        {
            // Looked up on every call, so each lookup reads the restrictions as they are now
            // rather than a value captured earlier.
            var restrictionsManager = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.GetSystemService(name: Context.RestrictionsService) as Android.Content.RestrictionsManager;

            if (restrictionsManager == null)
            {
                _Logger.Warn(DEBUG_TAG, $"RestrictionsManager not avaible. Returning Empty as default for {key}");
                return string.Empty;
            }

            Bundle appRestrictions = restrictionsManager.ApplicationRestrictions;
            // Manifest entries hold the defaults declared for this package; they are only
            // consulted when the managed bundle lacks the key.
            IList<Android.Content.RestrictionEntry> restrictions = restrictionsManager.GetManifestRestrictions(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.PackageName);

            //readback app config
            if (appRestrictions != null && appRestrictions.ContainsKey(key: key))
            {
                _Logger.Debug(DEBUG_TAG, $"Appconfig for {key} found using it");
                // A key present in the managed bundle wins over any manifest default.
                return appRestrictions.GetString(key: key).GetValue();
            }
            //else we read back manifest default
            else
            {
                if (restrictions == null)
                {
                    return string.Empty;
                }

                _Logger.Debug(DEBUG_TAG, $"No appconfig for ({key}) found using manifest default");
                // The first manifest entry with an equal key supplies SelectedString; if no entry
                // matches, the result is empty.
                foreach (var restriction in restrictions)
                {
                    if (restriction.Key == key)
                    {
                        return restriction.SelectedString.GetValue();
                    }
                }
                return string.Empty;
            }
        }

        private bool GetBoolConfiguration(string key)
        {
            // Same lookup order as GetStringConfiguration, with false in place of an empty string
            // for every fallback.
            var restrictionsManager = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.GetSystemService(name: Context.RestrictionsService) as Android.Content.RestrictionsManager;

            if (restrictionsManager == null)
            {
                _Logger.Warn(DEBUG_TAG, $"RestrictionsManager not avaible. Returning Empty as default for {key}");
                return false;
            }

            Bundle appRestrictions = restrictionsManager.ApplicationRestrictions;
            IList<Android.Content.RestrictionEntry> restrictions = restrictionsManager.GetManifestRestrictions(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.PackageName);

            //readback app config
            if (appRestrictions != null && appRestrictions.ContainsKey(key: key))
            {
                _Logger.Debug(DEBUG_TAG, $"Appconfig for {key} found using it");
                // Bundle.GetBoolean yields false when the stored value is not a boolean.
                return appRestrictions.GetBoolean(key: key);
            }
            //else we read back manifest default
            else
            {
                if (restrictions == null)
                {
                    return false;
                }

                _Logger.Debug(DEBUG_TAG, $"No appconfig for ({key}) found using manifest default");
                foreach (var restriction in restrictions)
                {
                    if (restriction.Key == key)
                    {
                        // SelectedState is the default declared for a bool restriction entry.
                        return restriction.SelectedState;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns an empty JSONObject when assets are unavailable, which makes the caller's
        /// GetString throw and be caught. An asset that cannot be opened throws straight to the
        /// caller.
        /// </summary>
        private JSONObject ReadJsonFromFile(string fileName)
        {
            var assetsManager = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.Assets;

            if (assetsManager == null)
            {
                _Logger.Warn(DEBUG_TAG, "Unable to getch Assets");
                return new JSONObject();
            }

            using (StreamReader br = new StreamReader(assetsManager.Open(fileName)))
            {
                StringBuffer strBuf = new StringBuffer();
                string temp;
                while ((temp = br.ReadLine()) != null)
                {
                    // Only lines whose first character is '#' are dropped, so an indented '#' line
                    // is kept. Kept lines are joined with no separator: for example, '# note',
                    // '{', ' "licenseKey": "k"', '}' become '{ "licenseKey": "k"}'.
                    if (!temp.StartsWith("#"))
                    {
                        strBuf.Append(temp);
                    }
                }

                br.Close();

                // Surrounding whitespace is trimmed before parsing; malformed text makes the
                // JSONObject constructor throw.
                var jsonData = strBuf.ToString().GetValue().Trim();
                return new JSONObject(jsonData);
            }
        }
    }
}
