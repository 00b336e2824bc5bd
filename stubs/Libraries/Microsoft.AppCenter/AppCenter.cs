// Stands in for Microsoft.AppCenter.Crashes and Microsoft.AppCenter.Analytics (not served): errors
// and events are recorded to the app's log (NLog, logger "AppCenter") instead of being sent.
// Nothing in the tree calls AppCenter.Start, so, as with the real library, no crash of an earlier
// session is ever reported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string FileName { get; set; }

        public string ContentType { get; set; }

        public byte[] Data { get; set; }
    }

    public class AndroidErrorDetails
    {
        public string StackTrace { get; set; }

        public string ThreadName { get; set; }
    }

    public class iOSErrorDetails
    {
        public string ExceptionName { get; set; }

        public string ExceptionReason { get; set; }
    }

    public class ErrorReport
    {
        public string StackTrace { get; set; }

        public AndroidErrorDetails AndroidDetails { get; set; }

        public iOSErrorDetails iOSDetails { get; set; }
    }

    public static class Crashes
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetLogger("AppCenter");

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var attachmentNames = string.Join(", ", (attachments ?? new ErrorAttachmentLog[0]).Select(x => x?.FileName));
            Log.Error(exception, $"TrackError {exception?.GetType().Name}: {exception?.Message} {Properties.Format(properties)} attachments [{attachmentNames}]");
        }

        public static Task<bool> HasCrashedInLastSessionAsync()
        {
            return Task.FromResult(false);
        }

        public static Task<ErrorReport> GetLastSessionCrashReportAsync()
        {
            return Task.FromResult<ErrorReport>(null);
        }
    }

    internal static class Properties
    {
        public static string Format(IDictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
            {
                return "{}";
            }

            return "{" + string.Join(", ", properties.Select(x => $"{x.Key}={x.Value}")) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetLogger("AppCenter");

        /// <summary>
        /// The real Analytics sends an event only once AppCenter has started, and it caps the
        /// number of properties and the length of names and values. This stub logs every call with
        /// all its properties exactly as given.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Log.Info($"TrackEvent {name} {Crashes.Properties.Format(properties)}");
        }
    }
}
