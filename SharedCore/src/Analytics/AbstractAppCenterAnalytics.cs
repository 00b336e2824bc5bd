/*
 * Sends errors and events to App Center Crashes and Analytics with a metadata dictionary from
 * GetMetaData, extended by the caller's optional entries. Tracking failures are caught, logged
 * under the Analytics tag and returned as false instead of thrown. GetCrashInformation turns the
 * previous session's crash report into string pairs. Subclasses supply AppVersion and may override
 * GetMetaData to add keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using SharedCore.Logging;
using Xamarin.Forms;

namespace SharedCore.Analytics
{
    public abstract class AbstractAppCenterAnalytics : IAnalytics
    {
        private const string DEBUG_TAG = "Analytics";

        /// <summary>
        /// Stays empty until SetOptionalSystemIdentifier is called, and is sent as the
        /// SystemIdentifier metadata value.
        /// </summary>
        public string SystemIdentifier { get; private set; } = string.Empty;

        public abstract string AppVersion { get; }

        public void SetOptionalSystemIdentifier(string systemIdentifier)
        {
            SystemIdentifier = systemIdentifier;
        }

        /// <summary>
        /// Returns a new dictionary on each call, so adding caller entries to it never changes
        /// shared state.
        /// </summary>
        public virtual Dictionary<string, string> GetMetaData()
        {
            return new Dictionary<string, string>{
                {"SystemIdentifier", SystemIdentifier},
                {"AppVersion", AppVersion},
            };
        }

        public bool TrackError(Exception exception, Dictionary<string, string> optionalDict = null)
        {
            // Passes an empty attachment array, so no attachments are sent.
            return TrackError(exception, new ErrorAttachmentLog[0], optionalDict);
        }

        public bool TrackError(Exception exception, ErrorAttachmentLog[] errorAttachmentLogs, Dictionary<string, string> optionalDict = null)
        {
            try
            {
                var metaDict = GetMetaData();
                // Dictionary.Add throws on a duplicate key, so a caller entry named
                // SystemIdentifier or AppVersion is caught below: the error is logged, nothing is
                // sent and false is returned.
                if (optionalDict != null)
                    optionalDict.ToList().ForEach(x => { metaDict.Add(x.Key, x.Value); });

                Crashes.TrackError(exception, metaDict, errorAttachmentLogs);

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Error when trying to track error. Ex: {e}", e);
                return false;
            }
        }

        /// <summary>
        /// On failure the exception is logged and whatever entries were added before it are
        /// returned.
        /// </summary>
        public async Task<Dictionary<string, string>> GetCrashInformation()
        {
            var crashDict = new Dictionary<string, string>();

            try
            {
                if (await Crashes.HasCrashedInLastSessionAsync())
                {
                    // Stored as the text True or False from bool.ToString.
                    crashDict.Add("DidCrash", true.ToString());

                    var crashInformation = await Crashes.GetLastSessionCrashReportAsync();

                    // When no report can be retrieved, only DidCrash is returned.
                    if (crashInformation == null)
                        return crashDict;

                    crashDict.Add("Exception", crashInformation.StackTrace);

                    // Only Android and iOS add an OS crash message; if the details are null, the
                    // two interpolated parts leave a single space.
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                        crashDict.Add("OS crash message",
                            $"{crashInformation.AndroidDetails?.ThreadName} {crashInformation.AndroidDetails?.StackTrace}");
                    else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        crashDict.Add("OS crash message",
                            $"{crashInformation?.iOSDetails?.ExceptionName} {crashInformation?.iOSDetails?.ExceptionReason}");
                }
                else
                {
                    crashDict.Add("DidCrash", false.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG,
                    $"Error when trying to extract crash information. Ex: {e}", e);
            }

            return crashDict;
        }

        public virtual bool TrackEvent(string message, Dictionary<string, string> optionalDict = null)
        {
            try
            {
                var metaDict = GetMetaData();
                // Merges metadata exactly as TrackError does, including the duplicate-key failure
                // that makes the call return false.
                if (optionalDict != null)
                    optionalDict.ToList().ForEach(x => { metaDict.Add(x.Key, x.Value); });

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(message, metaDict);

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Error when trying to track event. Ex: {e}", e);
                return false;
            }
        }
    }
}
