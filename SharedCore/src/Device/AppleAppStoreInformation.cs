/*
 * Reads the App Store release notes, product page link and version of one app from Apple's iTunes
 * lookup service, queried by bundle identifier and the device's current region. Whichever public
 * getter runs first fetches and parses the lookup response into appStoreInformation, and later
 * calls reuse it for the lifetime of the instance. The fetch returns only a response whose
 * resultCount is "1", and any other outcome becomes a SharedCoreException. The getters' fallbacks
 * to an empty string or a default SoftwareVersion therefore cover only a missing field in that
 * single result.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SharedCore.Exceptions;
using SharedCore.Localize;
using SharedCore.Logging;
using SharedCore.Model;
using Xamarin.Forms;

namespace SharedCore.Device
{
    internal class AppleAppStoreInformation : IStoreInformation
    {
        private const string DEBUG_TAG = nameof(AppleAppStoreInformation);

        private readonly string identifier;

        /// <summary>
        /// Parsed lookup response; it stays null until a fetch succeeds, so a failed fetch is
        /// retried on the next call.
        /// </summary>
        private JObject appStoreInformation;

        public AppleAppStoreInformation(string bundleIdentifier)
        {
            identifier = bundleIdentifier;
        }

        public async Task<string> GetStoreReleaseNotes()
        {
            if (appStoreInformation == null)
                appStoreInformation = await GetAppstoreAppInformation();

            // resultCount is read as a string, so a JSON number 1 also compares equal to "1".
            if (appStoreInformation["resultCount"]?.Value<string>() == "1")
            {
                var results = appStoreInformation["results"].ToArray();
                var result = results.FirstOrDefault();
                // When the result has no releaseNotes field, the method falls through to the empty
                // string.
                var updateMessage = result["releaseNotes"];

                if (updateMessage != null)
                {
                    Logger.Info(DEBUG_TAG, $"AppStore Release Notes: {updateMessage}");
                    return updateMessage.ToString();
                }
            }

            return string.Empty;
        }

        public async Task<string> GetStoreUrl()
        {
            if (appStoreInformation == null)
                appStoreInformation = await GetAppstoreAppInformation();

            if (appStoreInformation["resultCount"]?.Value<string>() == "1")
            {
                var results = appStoreInformation["results"].ToArray();
                var result = results.FirstOrDefault();
                var url = result["trackViewUrl"];

                if (url != null)
                {
                    Logger.Info(DEBUG_TAG, $"AppStore Link: {url}");
                    return url.ToString();
                }
            }

            return string.Empty;
        }

        public async Task<SoftwareVersion> GetStoreVersion()
        {
            if (appStoreInformation == null)
                appStoreInformation = await GetAppstoreAppInformation();

            if (appStoreInformation["resultCount"]?.Value<string>() == "1")
            {
                var results = appStoreInformation["results"].ToArray();
                var result = results.FirstOrDefault();
                var storeVersion = result["version"];
                if (storeVersion != null)
                {
                    var storeVersionString = storeVersion.ToString();
                    Logger.Info(DEBUG_TAG, $"AppStore version: {storeVersionString}");
                    // The raw text, for example "2.4.1", goes to SoftwareVersion.Build unchanged;
                    // an absent field yields a default SoftwareVersion instead.
                    return SoftwareVersion.Build(storeVersionString);
                }
            }

            return new SoftwareVersion();
        }

        private async Task<JObject> GetAppstoreAppInformation()
        {
            // Region comes from the platform's ILocalize implementation. Its two-letter code, for
            // example "DE", becomes the country parameter, which selects the storefront the lookup
            // answers for.
            var regionInfo = DependencyService.Get<ILocalize>().GetCurrentRegionInfo();
            string isoCode = regionInfo.TwoLetterISORegionName;
            var uri = "https://itunes.apple.com/lookup?bundleId=" + identifier + "&country=" + isoCode;

            var message = new HttpRequestMessage(HttpMethod.Get, uri);
            HttpResponseMessage response = null;

            try
            {
                // The client is disposed right after SendAsync; the response content has already
                // been buffered, so it can still be read below.
                using (var client = new HttpClient())
                {
                    response = await client.SendAsync(message);
                }

                if (response?.IsSuccessStatusCode == true)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    Logger.Debug(DEBUG_TAG, $"Got response from AppStore: {json.Normalize()}");

                    var jsonObject = JObject.Parse(json);
                    var count = jsonObject["resultCount"]?.Value<string>();
                    if (count == "1")
                    {
                        return jsonObject;
                    }
                    else
                    {
                        // Both SharedCoreExceptions thrown inside this try are caught by the
                        // general handler below and rethrown as UnknownServerErrorOccured wrapping
                        // the original. Callers see ServerContactFailed only from the WebException
                        // path.
                        throw new SharedCoreException(SharedCoreErrorCode.UnknownServerErrorOccured);
                    }
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, $"Apple responded with StatusCode: {response?.StatusCode}, Reason: {response?.ReasonPhrase}");
                    throw new SharedCoreException(SharedCoreErrorCode.ServerContactFailed);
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
