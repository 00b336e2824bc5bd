using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Server;
using SharedCore.Server.Interfaces;

namespace DalviDex.AssistedLiving.DigitalKey.Server
{
    /// <summary>
    /// Every call returns the raw HttpResponseMessage, so callers must check the status and read
    /// the body themselves.
    /// </summary>
    public interface IDigitalKeyApi : ICommonAssistedLivingApi, IServerApi
    {
        // Locations
        Task<HttpResponseMessage> GetLocations(List<string> organizationsIds);

        // Locks
        Task<HttpResponseMessage> GetLocks(List<String> organizationsIds);
        /// <summary>
        /// Overload that narrows the lock query to one lock id within the given organizations.
        /// </summary>
        Task<HttpResponseMessage> GetLocks(List<String> organizationsIds, string lockId);
        /// <summary>
        /// The battery status filter is passed as a plain int.
        /// </summary>
        Task<HttpResponseMessage> GetLocksWithBatteryStatus(List<String> organizationsIds, int batteryStatus);
        Task<HttpResponseMessage> GetKeySafes(List<String> organizationsIds);
        Task<HttpResponseMessage> GetBluetoothTags(List<String> organizationsIds);
        /// <summary>
        /// The disconnected calls take no organization list, unlike the other lock queries.
        /// </summary>
        Task<HttpResponseMessage> GetLocksDisconnected();
        Task<HttpResponseMessage> GetParameters();
        
        // Medicine cabinets
        Task<HttpResponseMessage> GetMedicineCabinets(List<String> organizationsIds);

        // Schedules
        Task<HttpResponseMessage> GetLockAccessSchedules(List<String> organizationsIds);
        
        // Keys
        Task<HttpResponseMessage> GetLockKeys(List<String> organizationsIds);
        /// <summary>
        /// Keys for disconnected locks; like GetLocksDisconnected, it is not scoped by
        /// organization.
        /// </summary>
        Task<HttpResponseMessage> GetLockKeysDisconnected();
        /// <summary>
        /// The time is passed as a string, so the caller owns its UTC format.
        /// </summary>
        Task<HttpResponseMessage> GetLockKeysNew(List<String> organizationsIds, string utcTime);
        
        // Blacklists
        Task<HttpResponseMessage> GetBlacklists(List<String> organizationsIds);
        /// <summary>
        /// Both blocklist reports take the lock id, the blocklist id and a JSON body prepared by
        /// the caller.
        /// </summary>
        Task<HttpResponseMessage> PutBlacklistUpdated(string lockId, string blacklistId, string jsonReq); 
        /// <summary>
        /// Separate from PutBlacklistUpdated so the server can tell a fresh write from a blocklist
        /// the lock already held.
        /// </summary>
        Task<HttpResponseMessage> PutBlacklistAlreadyUpdated(string lockId, string blacklistId, string jsonReq);
        
        // Passthru
        Task<HttpResponseMessage> GetPassthru(string lockId, string deviceId, string challengeCode);

        // Key file
        Task<HttpResponseMessage> GetKeyFile(string lockId);
        
        // Get key files for device
        Task<HttpResponseMessage> GetKeyFiles(string deviceId, List<String> organizationsIds, bool disconnected);
        
        // Upload seeds
        Task<HttpResponseMessage> ReportUploadSeeds(string lockId, string jsonReq);

        // PassThru used
        Task<HttpResponseMessage> ReportPassThruUsed(string lockId, string jsonReq);

        // Offile PassThru used
        Task<HttpResponseMessage> ReportOfflinePassThruUsed(string lockId, string jsonReq);

        // Key file updated
        Task<HttpResponseMessage> ReportKeyFileUpdated(string lockId, string jsonReq);
        
        // Key file already updated
        Task<HttpResponseMessage> ReportKeyFileAlreadyUpdated(string lockId, string jsonReq);

        // Upload lock data
        Task<HttpResponseMessage> ReportUploadLockData(string lockId, string jsonReq);
        
        // Upload counters
        Task<HttpResponseMessage> ReportUploadCounters(string lockId, string jsonReq);
        
        // Upload parameters
        Task<HttpResponseMessage> ReportUploadParameters(string lockId, string jsonReq);
        
        // Upload log file
        Task<HttpResponseMessage> ReportUploadLogFile(string lockId, string jsonReq);     
        
        // Unlocked event
        Task<HttpResponseMessage> ReportUnlocked(string lockId, string jsonReq);
        
        // Locked event
        Task<HttpResponseMessage> ReportLocked(string lockId, string jsonReq);
        
        // Arrive event
        Task<HttpResponseMessage> ReportArrived(string lockId, string jsonReq);
        
        // Leave event
        Task<HttpResponseMessage> ReportWent(string lockId, string jsonReq);
        
        // Battery status event
        Task<HttpResponseMessage> ReportBatteryStatus(string lockId, string jsonReq);

        // Battery powered event
        Task<HttpResponseMessage> ReportIsBatteryPowered(string lockId, string jsonReq);
        
        // Lock report: Lock require that Lifted before locking flags change
        Task<HttpResponseMessage> ReportRequiresLiftedDoorHandleBeforeLockingLockReport(string lockId, string jsonReq);
        
        // Communication Failed event
        Task<HttpResponseMessage> ReportCommunicationFailed(string lockId, string jsonReq);
        
        // Log File
        Task<HttpResponseMessage> ReportLogFile(string lockId, string jsonReq);
        
        // Battery Changed event
        Task<HttpResponseMessage> ReportBatteryChanged(string lockId, string jsonReq);
        
        // Software version event
        Task<HttpResponseMessage> ReportSoftwareVersion(string lockId, string jsonReq);

        // Temperature value event
        Task<HttpResponseMessage> ReportTemperatureValue(string lockId, string jsonReq);
        
        // Update lock report: SoftwareUpdateStarted
        Task<HttpResponseMessage> ReportSoftwareUpdateStartedLockReport(string lockId, string jsonRequest);

        // Update lock report: SoftwareUpdateEnded
        Task<HttpResponseMessage> ReportSoftwareUpdateEndedLockReport(string lockId, string jsonRequest);

        // Update lock report: SoftwareUpdateAborted
        Task<HttpResponseMessage> ReportSoftwareUpdateAbortedLockReport(string lockId, string jsonRequest);
        
        // Update lock report: USP_BT_B3FotaSessionEnded 
        Task<HttpResponseMessage> ReportB3FotaSessionEndedLockReport(string lockId, string jsonRequest);

        // Update lock report: USP_BT_B3FotaFirmwareApplied
        Task<HttpResponseMessage> ReportB3FotaFirmwareAppliedLockReport(string lockId, string jsonRequest);

        // Update lock report: USP_BT_B3FotaSupported
        Task<HttpResponseMessage> ReportB3FotaSupportedLockReport(string lockId, string jsonRequest);
        
        // Update lock report: USP_BT_BootloaderVersion
        Task<HttpResponseMessage> ReportBootloaderVersionReport(string lockId, string jsonRequest);

        // Update lock report: USP_BT_BatteryResistorSupported
        Task<HttpResponseMessage> ReportBatteryResistorSupportedLockReport(string lockId, string jsonRequest);

        // Update lock report: MeasuringEneryCostLockReport
        Task<HttpResponseMessage> ReportMeasuringEnergyCostSupportedLockReport(string lockId, string jsonRequest);
        
        // Get battery status
        Task<HttpResponseMessage> GetBatteryStatus(string lockId);
    }
}
