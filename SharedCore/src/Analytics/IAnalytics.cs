/*
 * Defines error, crash and event reporting where each tracking call returns whether it succeeded
 * instead of throwing. SetOptionalSystemIdentifier sets the SystemIdentifier that accompanies
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SharedCore.Analytics
{
    public interface IAnalytics
    {
        string SystemIdentifier { get; }

        bool TrackError(Exception exception,
            Microsoft.AppCenter.Crashes.ErrorAttachmentLog[] errorAttachmentLogs,
            Dictionary<string, string> optionalDict = null);

        bool TrackError(Exception exception, Dictionary<string, string> optionalDict = null);

        Task<Dictionary<string, string>> GetCrashInformation();

        bool TrackEvent(string message, Dictionary<string, string> optionalDict = null);

        void SetOptionalSystemIdentifier(string systemIdentifier);
    }
}
