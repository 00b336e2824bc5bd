/*
 * Turns each NLog event into one JSON record that carries the phone identity from the config, and
 * posts it through the connector. NLog's AsyncTaskTarget calls WriteAsyncTask for each queued
 * event. The target filters nothing itself, because Logger uses MinimumLevel as the lower bound of
 * the rule it adds for this target.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using NLog.Targets;

namespace SharedCore.Logging.Lighthouse
{
    /// <summary>
    /// NLog target that posts each log line as JSON to the Lighthouse log server. Lines are queued
    /// and sent in the background; a failed send is dropped.
    /// </summary>
    internal class LighthouseTarget : AsyncTaskTarget
    {
        private readonly ILightHouseConnector connector;
        private readonly LighthouseTargetConfig config;

        public LighthouseTarget(ILightHouseConnector connector, LighthouseTargetConfig config)
        {
            this.connector = connector;
            this.config = config;
            Name = "lighthouse";
            // Clamps the configured ordinal into the range Trace to Fatal, so 9 gives Fatal and -2
            // gives Trace.
            MinimumLevel = NLog.LogLevel.FromOrdinal(Math.Max(0, Math.Min(config.LogLevel, NLog.LogLevel.Fatal.Ordinal)));
        }

        public NLog.LogLevel MinimumLevel { get; }

        /// <summary>
        /// Exposed so Logger can clean the connector up after it detaches this target.
        /// </summary>
        public ILightHouseConnector Connector => connector;

        protected override async Task WriteAsyncTask(LogEventInfo logEvent, CancellationToken cancellationToken)
        {
            var json = JsonConvert.SerializeObject(new
            {
                config.SystemIdentifier,
                config.DeviceIdentifier,
                config.DeviceModel,
                config.DeviceOSVersion,
                config.SoftwareVersion,
                Timestamp = logEvent.TimeStamp.ToUniversalTime().ToString("o"),
                Level = logEvent.Level.Name,
                Tag = logEvent.LoggerName,
                Message = logEvent.FormattedMessage,
                Exception = logEvent.Exception?.ToString()
            });

            // The reply is disposed unread; only the completion of the request matters here.
            using (await connector.DoRequest(json).ConfigureAwait(false))
            {
            }
        }

    }
}
