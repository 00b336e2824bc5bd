// Stands in for Firebase Remote Config (Xamarin.Firebase.Config): FirebaseRemoteConfig with its
// in-app defaults (an xml resource of <defaultsMap><entry><key/><value/></entry></defaultsMap>,
// found by its resource id in Stubs.Android.Phone.ResourcesFolder), the fetched values and the
// active ones. There is no Firebase project on this machine: a fetch gets no values, so the
// defaults stay in effect.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;

namespace Firebase.RemoteConfig
{
    public sealed class FirebaseRemoteConfig : Java.Lang.Object
    {
        static readonly FirebaseRemoteConfig instance = new FirebaseRemoteConfig();

        readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        Dictionary<string, string> fetched;
        Dictionary<string, string> active = new Dictionary<string, string>();

        FirebaseRemoteConfig()
        {
        }

        public static FirebaseRemoteConfig Instance => instance;

        public Task SetDefaultsAsync(int resourceId)
        {
            return Task.Run(() =>
            {
                var entries = XDocument.Load(ResourceTable.GetXmlPath(resourceId)).Root.Elements("entry")
                    .ToDictionary(entry => (string)entry.Element("key"), entry => (string)entry.Element("value") ?? string.Empty);
                lock (this)
                {
                    defaults.Clear();
                    foreach (var entry in entries)
                    {
                        defaults[entry.Key] = entry.Value;
                    }
                }
            });
        }

        public Task FetchAsync()
        {
            return Task.Run(() =>
            {
                lock (this)
                {
                    fetched = new Dictionary<string, string>();
                }
            });
        }

        /// <summary>
        /// Makes the last fetched values the active ones.
        /// </summary>
        public Android.Gms.Tasks.Task Activate()
        {
            return new Android.Gms.Tasks.Task(Task.Run(() =>
            {
                lock (this)
                {
                    if (fetched != null)
                    {
                        active = fetched;
                        fetched = null;
                    }
                }
                return (Java.Lang.Object)null;
            }));
        }

        public string GetString(string key)
        {
            lock (this)
            {
                return active.TryGetValue(key, out var value) || defaults.TryGetValue(key, out value) ? value : string.Empty;
            }
        }

        /// <summary>
        /// As Firebase reads a value as a boolean ("1", "true", "t", "yes", "y", "on" are true).
        /// </summary>
        public bool GetBoolean(string key)
        {
            var value = GetString(key).ToLowerInvariant();
            return value == "1" || value == "true" || value == "t" || value == "yes" || value == "y" || value == "on";
        }
    }
}
