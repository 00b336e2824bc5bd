/*
 * Central access point to the shared services: settings, connection status, native device code,
 * special features, core blockers, NFC, analytics and SQLite storage. It also covers registration
 * checks, reset and status updates. Settings, SpecialFeatures, BaseStorage and InitCompleted are
 * settable, while the other properties are read-only.
 */
using SharedCore.Analytics;
using SharedCore.ApplicationConfiguration;
using SharedCore.Authorization;
using SharedCore.CoreBlockers;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.NFC;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;

namespace SharedCore
{
    public interface ISharedCore
    {
        ISettingsManager Settings { get; set; }
        bool InitCompleted { get; set; }

        // Server communication
        IConnectionStatusManager ConnectionStatus { get; }

        // Device
        INativeImplementations NativeImplementations { get; }

        SpecialFeatures SpecialFeatures { get; set; }

        CoreBlockersManager Coreblockers { get; }

        NfcManager NfcManager { get; }

        string AppVersion { get; }
        IAnalytics Analytics { get; }

        // Storage access
        IBaseSQLiteStorage BaseStorage { get; set; }

        bool IsCoreRegistered();

        void ResetCore();

        /// <summary>
        /// The sender and event-args shape lets this method be attached to events that carry
        /// CoreStatusUpdateEventArgs.
        /// </summary>
        void SetStatus(object sender, CoreStatusUpdateEventArgs statusUpdateEventArgs);
    }
}
