using System.Globalization;
using System.Threading;
using SharedCore.Localize;
using SharedCore.Logging;

namespace RalriTra.Localize
{
    /// <summary>
    /// The app's culture: the phone's language (Java's default locale) until the app sets one.
    /// </summary>
    public class Localize : ILocalize
    {
        private const string DEBUG_TAG = "Localize";

        private CultureInfo currentCulture;

        public CultureInfo GetCurrentCultureInfo()
        {
            if (currentCulture != null)
            {
                return currentCulture;
            }

            // Java writes "sv_SE" where .NET wants "sv-SE"; a region .NET does not know falls back
            // to the language alone, an unknown language to English.
            var locale = Java.Util.Locale.Default;
            try
            {
                return new CultureInfo(locale.ToString().Replace("_", "-"));
            }
            catch (CultureNotFoundException)
            {
                Logger.Warn(DEBUG_TAG, $"No culture for the phone's locale {locale}, trying its language");
            }

            try
            {
                return new CultureInfo(locale.Language);
            }
            catch (CultureNotFoundException)
            {
                Logger.Warn(DEBUG_TAG, $"No culture for the phone's language {locale.Language}, using English");
                return new CultureInfo("en");
            }
        }

        public RegionInfo GetCurrentRegionInfo()
        {
            var culture = GetCurrentCultureInfo();
            return culture.IsNeutralCulture || culture.Equals(CultureInfo.InvariantCulture) ? RegionInfo.CurrentRegion : new RegionInfo(culture.Name);
        }

        public void SetCurrentCultureInfo(CultureInfo culture)
        {
            Logger.Debug(DEBUG_TAG, $"Setting the app's culture to {culture.Name}");
            currentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
