// Stands in for the Android API (Mono.Android): Android.Content.RestrictionsManager, the app's
// managed configuration: what a device management app pushed (Stubs.Android.Phone
// .ApplicationRestrictions) and the defaults the manifest declares (its APP_RESTRICTIONS meta-data,
// the resource xml/app_restrictions.xml).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public sealed class RestrictionsManager : Java.Lang.Object
    {
        const string ManifestRestrictions = "app_restrictions";
        static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

        internal RestrictionsManager()
        {
        }

        public global::Android.OS.Bundle ApplicationRestrictions => new global::Android.OS.Bundle(global::Stubs.Android.Phone.ApplicationRestrictions);

        /// <summary>
        /// The restrictions the manifest declares for the package; none when it declares no file.
        /// </summary>
        public IList<RestrictionEntry> GetManifestRestrictions(string packageName)
        {
            string path;
            try
            {
                path = ResourceTable.GetXmlPath(ManifestRestrictions);
            }
            catch (FileNotFoundException)
            {
                return new List<RestrictionEntry>();
            }

            return XDocument.Load(path).Root.Elements("restriction")
                .Select(element => new RestrictionEntry(
                    (string)element.Attribute(AndroidNamespace + "key"),
                    (string)element.Attribute(AndroidNamespace + "restrictionType"),
                    ResourceTable.ResolveValue((string)element.Attribute(AndroidNamespace + "defaultValue"))))
                .ToList();
        }
    }

    public class RestrictionEntry : Java.Lang.Object
    {
        internal RestrictionEntry(string key, string type, string defaultValue)
        {
            Key = key;
            if (type == "bool")
            {
                SelectedState = bool.TryParse(defaultValue, out var state) && state;
            }
            else
            {
                SelectedString = defaultValue;
            }
        }

        public string Key { get; }

        public string SelectedString { get; }

        public bool SelectedState { get; }
    }
}
