/*
 * Builds one NLog LogFactory lazily on the first write, with console and daily file rules that
 * start at minimumLevel. Every public level method goes through Write, which prefixes the caller's
 * member name and swallows any failure. SetLogLevel and ConfigureLighthouse change the live
 * configuration under ConfigurationLock, then call ReconfigExistingLoggers so loggers already
 * handed out see the change. The Lighthouse rule keeps its own minimum level: SetLogLevel skips
 * the rules that hold lighthouseTarget, and ConfigureLighthouse first removes any earlier target,
 * so at most one is attached.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NLog;
using NLog.Config;
using NLog.Targets;
using SharedCore.Logging.Lighthouse;
using SharedCore.Settings;
using Xamarin.Essentials.Implementation;

namespace SharedCore.Logging
{
    /// <summary>
    /// Static logging front over NLog. Each line carries its tag as logger name and goes to the
    /// console and to one file per day in the logs folder of the app data directory. Developer
    /// lines are written at Trace level. Logging never throws to the caller.
    /// </summary>
    public static class Logger
    {
        private const string DEBUG_TAG = "Logger";

        public const string LOG_FOLDER = "logs";

        /// <summary>
        /// Long date, level in upper case padded on the right to five characters, logger name in
        /// brackets, then the message; an exception adds a new line with its ToString text.
        /// </summary>
        private const string LINE_LAYOUT = "${longdate} ${level:uppercase=true:padding=-5} [${logger}] ${message}${onexception:inner=${newline}${exception:format=tostring}}";

        public static class Categories
        {
            public const string DEVELOPER = "Developer";
        }

        private static readonly object ConfigurationLock = new object();

        /// <summary>
        /// Starts at Debug, so the Trace lines from Developer are dropped until SetLogLevel lowers
        /// the level to Trace.
        /// </summary>
        private static LogLevel minimumLevel = LogLevel.Debug;

        /// <summary>
        /// Null while no Lighthouse upload is configured; it is set and cleared under
        /// ConfigurationLock.
        /// </summary>
        private static LighthouseTarget lighthouseTarget;

        /// <summary>
        /// Lazy's default thread-safe mode runs CreateFactory only once, even when the first writes
        /// come from several threads.
        /// </summary>
        private static readonly Lazy<LogFactory> Factory = new Lazy<LogFactory>(CreateFactory);

        /// <summary>
        /// The folder of the log files, under the app data directory.
        /// </summary>
        public static string LogDirectory { get; private set; }

        private static LogFactory CreateFactory()
        {
            var factory = new LogFactory();
            factory.Configuration = BuildConfiguration();
            return factory;
        }

        /// <summary>
        /// The console rule is always added. If the app data folder cannot be used, only the
        /// console rule remains, and LogDirectory may be null or may name a folder that was not
        /// created.
        /// </summary>
        private static LoggingConfiguration BuildConfiguration()
        {
            var configuration = new LoggingConfiguration();

            var console = new ConsoleTarget("console") { Layout = LINE_LAYOUT };
            configuration.AddRule(minimumLevel, LogLevel.Fatal, console);

            try
            {
                LogDirectory = Path.Combine(new FileSystemImplementation().AppDataDirectory, LOG_FOLDER);
                Directory.CreateDirectory(LogDirectory);

                // ${shortdate} in the file name starts a new file each day, and KeepFileOpen =
                // false opens and closes the file for each write.
                var file = new FileTarget("file")
                {
                    FileName = Path.Combine(LogDirectory, "${shortdate}.log"),
                    Layout = LINE_LAYOUT,
                    KeepFileOpen = false
                };
                configuration.AddRule(minimumLevel, LogLevel.Fatal, file);
            }
            catch (Exception e)
            {
                Console.WriteLine($"{DEBUG_TAG}: no log file, the app data folder could not be used: {e.Message}");
            }

            return configuration;
        }

        private static void Write(LogLevel level, string tag, string message, Exception exception, string method, int line)
        {
            try
            {
                var text = string.IsNullOrEmpty(method) ? message : (line > 0 ? $"{method}({line}): {message}" : $"{method}: {message}");
                // A null or empty tag is logged under the logger name "Default".
                Factory.Value.GetLogger(string.IsNullOrEmpty(tag) ? "Default" : tag).Log(level, exception, text);
            }
            catch (Exception)
            {
                // A failing log target must never break the caller.
            }
        }

        public static void Developer(string tag, string message, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Trace, tag, message, null, method, 0);
        }

        public static void Debug(string tag, string message, [CallerMemberName] string method = "", [CallerLineNumber] int line = 0)
        {
            Write(LogLevel.Debug, tag, message, null, method, line);
        }

        public static void Info(string tag, string message, [CallerMemberName] string method = "", [CallerLineNumber] int line = 0)
        {
            Write(LogLevel.Info, tag, message, null, method, line);
        }

        public static void Warn(string tag, string message, Exception ex = null, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Warn, tag, message, ex, method, 0);
        }

        public static void Error(string tag, string message, Exception ex = null, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Error, tag, message, ex, method, 0);
        }

        public static void LogFatal(string tag, string message, Exception ex = null, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Fatal, tag, message, ex, method, 0);
        }

        /// <summary>
        /// Sets the lowest level written (a name of NLog.LogLevel, e.g. "Debug") and stores it in the
        /// LogLevel setting. An unknown name keeps the current level.
        /// </summary>
        public static async Task SetLogLevel(string level, ISettingsManager settingsManager)
        {
            LogLevel newLevel;

            try
            {
                // FromString throws ArgumentException for a name it does not know; the catch below
                // relies on that.
                newLevel = LogLevel.FromString(level);
            }
            catch (ArgumentException)
            {
                Warn(DEBUG_TAG, $"Unknown log level '{level}', keeping {minimumLevel}");
                return;
            }

            lock (ConfigurationLock)
            {
                minimumLevel = newLevel;

                // With no Lighthouse target, Contains(null) is false and every rule is changed.
                // For example, SetLogLevel("Warn") with Lighthouse at Info moves console and file
                // to Warn..Fatal while Lighthouse stays at Info.
                foreach (var rule in Factory.Value.Configuration.LoggingRules.Where(x => !x.Targets.Contains(lighthouseTarget)))
                {
                    rule.SetLoggingLevels(minimumLevel, LogLevel.Fatal);
                }

                // Without this, loggers that were already created would keep their old level
                // filters.
                Factory.Value.ReconfigExistingLoggers();
            }
            // Logged after the change, so after a switch to Warn or higher this line itself is
            // dropped by console and file.
            Info(DEBUG_TAG, $"Log level set to {minimumLevel}");

            if (settingsManager != null)
            {
                // Stored as the level name, such as "Warn", which FromString accepts again.
                await settingsManager.UpdateCoreSetting(SharedSettingTypes.LogLevel, minimumLevel.Name);
            }
        }

        /// <summary>
        /// Sends log lines from the configured level up to the Lighthouse log server, through the
        /// ILightHouseConnector registered with DependencyService. Disabled configurations, a
        /// missing server URL or a missing connector stop the upload.
        /// </summary>
        public static void ConfigureLighthouse(LighthouseTargetConfig config)
        {
            // Runs first, so a disabled or repeated configuration never leaves an earlier target
            // attached.
            RemoveLighthouseTarget();

            if (config == null || !config.IsEnabled || string.IsNullOrWhiteSpace(config.ServerUrl))
            {
                Info(DEBUG_TAG, "Lighthouse logging disabled");
                return;
            }

            ILightHouseConnector connector = null;

            try
            {
                // A failing lookup is caught and leaves connector null, which is handled like a
                // missing registration.
                connector = Xamarin.Forms.DependencyService.Get<ILightHouseConnector>();
            }
            catch (Exception e)
            {
                Warn(DEBUG_TAG, $"Lighthouse connector could not be resolved: {e.Message}");
            }

            if (connector == null)
            {
                Warn(DEBUG_TAG, "No Lighthouse connector registered, Lighthouse logging disabled");
                return;
            }

            // The connector is set up before the target is added, so the first events already find
            // a configured connector.
            connector.Setup(new System.Net.Http.HttpClientHandler(), config.ServerUrl, TimeSpan.FromSeconds(30));

            lock (ConfigurationLock)
            {
                lighthouseTarget = new LighthouseTarget(connector, config);
                // The range runs from the target's clamped level to Fatal and does not depend on
                // minimumLevel.
                Factory.Value.Configuration.AddRule(lighthouseTarget.MinimumLevel, LogLevel.Fatal, lighthouseTarget);
                Factory.Value.ReconfigExistingLoggers();
            }

            Info(DEBUG_TAG, $"Lighthouse logging enabled from level {lighthouseTarget.MinimumLevel} to {config.ServerUrl}");
        }

        private static void RemoveLighthouseTarget()
        {
            lock (ConfigurationLock)
            {
                if (lighthouseTarget == null)
                {
                    return;
                }

                // Removed by its fixed name "lighthouse"; the connector is cleaned only after the
                // loggers are reconfigured without the target.
                Factory.Value.Configuration.RemoveTarget(lighthouseTarget.Name);
                Factory.Value.ReconfigExistingLoggers();
                lighthouseTarget.Connector.Cleanup();
                lighthouseTarget = null;
            }
        }
    }
}
