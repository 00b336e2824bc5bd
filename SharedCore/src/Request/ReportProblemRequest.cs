/*
 * Builds a flat string dictionary from the user's form on top of a copy of OptionalData. It
 * attaches each screenshot as a JPEG, and hands both to the analytics crash reporting as one
 * UserGeneratedException. When the analytics reports that tracking failed, the caller gets a
 * SharedCoreException instead of a response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// Sends a problem described by the user, with screenshots, to the crash reporting of the
    /// analytics as a UserGeneratedException.
    /// </summary>
    public class ReportProblemRequest : AbstractCoreRequest<GenericResponse, ISharedCore>
    {
        private const string DEBUG_TAG = "ReportProblemRequest";

        public DateTime ProblemDate { get; set; }

        public TimeSpan ProblemTime { get; set; }

        public string Category { get; set; } = string.Empty;

        public string WantedToDo { get; set; } = string.Empty;

        public string ThisHappened { get; set; } = string.Empty;

        public string AdditionalInformation { get; set; } = string.Empty;

        public string[] NavigationStack { get; set; } = new string[0];

        public List<byte[]> Screenshots { get; } = new List<byte[]>();

        public Dictionary<string, string> OptionalData { get; } = new Dictionary<string, string>();

        protected override Task<GenericResponse> ProcessRequest()
        {
            // The collection initializer calls Add on the copy of OptionalData, so an OptionalData
            // entry with one of these keys, such as "Category", makes Add throw ArgumentException.
            // ProblemOccurred takes only the day from ProblemDate and adds ProblemTime to it, so a
            // ProblemTime of 14:05 gives that day at "14:05". Null texts become empty, and a
            // NavigationStack of {"Home", "Settings"} becomes "Home > Settings".
            Dictionary<string, string> report = new Dictionary<string, string>(OptionalData)
            {
                { "ProblemOccurred", ProblemDate.Date.Add(ProblemTime).ToString("yyyy-MM-dd HH:mm") },
                { "Category", Category ?? string.Empty },
                { "WantedToDo", WantedToDo ?? string.Empty },
                { "ThisHappened", ThisHappened ?? string.Empty },
                { "AdditionalInformation", AdditionalInformation ?? string.Empty },
                { "NavigationStack", string.Join(" > ", NavigationStack ?? new string[0]) }
            };

            // Names count from 1 in list order, so the first screenshot becomes Screenshot1.jpg.
            // The content type is always image/jpeg, whatever the bytes hold.
            ErrorAttachmentLog[] screenshots = Screenshots
                .Select((data, index) => new ErrorAttachmentLog { FileName = $"Screenshot{index + 1}.jpg", ContentType = "image/jpeg", Data = data })
                .ToArray();

            Logger.Info(DEBUG_TAG, $"Reporting problem in category '{Category}' with {screenshots.Length} screenshots");
            if (!Core.Analytics.TrackError(new UserGeneratedException(), screenshots, report))
            {
                throw new SharedCoreException(SharedCoreErrorCode.Unknown, "The problem report could not be sent");
            }

            return Task.FromResult(new GenericResponse());
        }
    }
}
