/*
 * Reads the Google Play release notes, store link and version of one Android package by
 * downloading its public store page and scraping the HTML with regular expressions. The page is
 * fetched from the link GetStoreUrl builds, once per instance when first needed, and kept in
 * googlePlayHtml for later calls. Scraping depends on fixed markup and attribute values in the
 * page. When these don't match, the getters return an empty string or a default SoftwareVersion
 * instead of failing. Network or status failures surface as SharedCoreException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Localize;
using SharedCore.Logging;
using SharedCore.Model;
using Xamarin.Forms;

namespace SharedCore.Device
{
    internal class GooglePlayStoreInformation : IStoreInformation
    {
        private const string DEBUG_TAG = nameof(GooglePlayStoreInformation);

        private readonly string packageName;

        /// <summary>
        /// Empty until the first fetch; a page that is empty or whitespace-only would be fetched
        /// again on every call.
        /// </summary>
        private string googlePlayHtml = string.Empty;

        public GooglePlayStoreInformation(string packageName)
        {
            this.packageName = packageName;
        }

        public async Task<string> GetStoreReleaseNotes()
        {
            if (string.IsNullOrWhiteSpace(googlePlayHtml))
                googlePlayHtml = await GetGooglePlayAppInformation();

            // The .* between the opening and closing markup is greedy and stops at line ends. One
            // match can therefore span from the first opening tag to the last closing tag on the
            // same line.
            var regex = new Regex("\\/?(<div jsname=\"bN97Pc\" class=\"DWPxHb\" itemprop=\"description\"><span jsslot>).*(<\\/span><div jsname=\"WgKync\" class=\"uwAgLc f3Fr9d\"><\\/div>)");
            var matches = regex.Matches(googlePlayHtml);

            // Notes are taken only when exactly two matches exist, and the second one is used; any
            // other count returns the empty string.
            if (matches.Count == 2)
            {
                Logger.Debug(DEBUG_TAG, $"Found release notes: {matches[1].Value}");

                var message = matches[1].Value;
                // Removing the two literal wrappers leaves the text between them; any other markup
                // inside it is kept as is.
                message = message.Replace("<div jsname=\"bN97Pc\" class=\"DWPxHb\" itemprop=\"description\"><span jsslot>", string.Empty);
                message = message.Replace("</span><div jsname=\"WgKync\" class=\"uwAgLc f3Fr9d\"></div>", string.Empty);

                Logger.Info(DEBUG_TAG, $"Found release notes: {message}");

                return message;
            }

            return string.Empty;
        }

        public Task<string> GetStoreUrl()
        {
            // The page language follows the device culture, for example "en" gives &hl=en.
            var culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            // The setting DALVIDEX_STORE_SERVER ("http://host:port") points the address at a store on this machine.
            var link = (Environment.GetEnvironmentVariable("DALVIDEX_STORE_SERVER") ?? "https://play.google.com") + "/store/apps/details?id=" + packageName + "&hl=" + culture.TwoLetterISOLanguageName;
            // No network call happens here, so the link is returned as an already completed task.
            return Task.FromResult(link);
        }

        public async Task<SoftwareVersion> GetStoreVersion()
        {
            if (string.IsNullOrWhiteSpace(googlePlayHtml))
                googlePlayHtml = await GetGooglePlayAppInformation();

            // The version must be three dot-separated numbers inside the fixed span, for example
            // 1.12.3. A two-part version such as 1.2 does not match and yields a default
            // SoftwareVersion.
            const string regexVersion = "\\/?(<div class=\"IQ1z0d\"><span class=\"htlgb\">)\\d{1,}\\.\\d{1,}\\.\\d{1,}(<\\/span><\\/div>)";
            var regex = new Regex(regexVersion);
            var match = regex.Match(googlePlayHtml);

            if (match.Success)
            {
                // A second, unanchored pattern cuts the bare 1.12.3 out of the matched markup.
                var regexPureVersion = new Regex("\\d{1,}\\.\\d{1,}\\.\\d{1,}");
                var pureVersionMatch = regexPureVersion.Match(match.Value);

                if (pureVersionMatch.Success)
                {
                    Logger.Info(DEBUG_TAG, $"Found GooglePlay version: {pureVersionMatch.Value}");
                    return SoftwareVersion.Build(pureVersionMatch.Value);
                }
            }

            return new SoftwareVersion();
        }

        private async Task<string> GetGooglePlayAppInformation()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // The address comes from GetStoreUrl, so the environment setting read there
                    // also decides which server is downloaded and scraped.
                    var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Get, await GetStoreUrl()));

                    if (response.IsSuccessStatusCode)
                    {
                        var html = await response.Content.ReadAsStringAsync();

                        Logger.Debug(DEBUG_TAG, "Got response from GooglePlay");

                        return html;
                    }
                    else
                    {
                        Logger.Warn(DEBUG_TAG, $"GooglePlay responded with StatusCode: {response?.StatusCode}, Reason: {response?.ReasonPhrase}");
                        // This exception is thrown inside the try, so the general handler below
                        // catches it and rethrows it as UnknownServerErrorOccured wrapping it.
                        throw new SharedCoreException(SharedCoreErrorCode.ServerContactFailed);
                    }
                }
            }
            catch (WebException webException)
            {
                Logger.Error(DEBUG_TAG, $"WebException occured during server communication: {webException.Message}", webException);
                throw new SharedCoreException(SharedCoreErrorCode.ServerContactFailed);
            }
            catch (Exception unhandled)
            {
                Logger.Error(DEBUG_TAG, $"Unhanled exception occured: {unhandled.Message}", unhandled);
                throw new SharedCoreException(SharedCoreErrorCode.UnknownServerErrorOccured, unhandled);
            }
        }
    }
}
