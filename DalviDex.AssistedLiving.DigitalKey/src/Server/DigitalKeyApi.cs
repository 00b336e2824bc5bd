/*
 * Wraps the digital key server's REST endpoints as one async method per endpoint, each joining the
 * inherited baseUrl to a fixed path, sometimes with a lock id, and handing it to the inherited
 * restClient with headers from GetHeaders. Read calls send an empty body and carry their filters
 * in the query string, mostly built by the organization-parameter helper; report calls send a
 * caller-supplied JSON string as the body with no query. The class keeps no state of its own, so
 * calls can be made in any order. Each returns the raw HttpResponseMessage, leaving status checks
 * and parsing to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.DigitalKey.Server
{
    /// <summary>
    /// Adds no fields; every member only builds a path and query and forwards them, so the address,
    /// the client and the headers all come from AbstractAssistedLivingApi.
    /// </summary>
    public class DigitalKeyApi : AbstractAssistedLivingApi, IDigitalKeyApi
    {

        #region Base

        /// <summary>
        /// The name this class reports to the base class through the DEBUG_TAG override.
        /// </summary>
        protected override string DEBUG_TAG => "DigitalKeyApi";

        /// <summary>
        /// The body is empty; any setup of baseUrl and restClient happens in the base class, whose
        /// parameterless constructor runs implicitly before this one.
        /// </summary>
        public DigitalKeyApi()
        {
        }

        #endregion Base

        #region GETs

        public async Task<HttpResponseMessage> GetLocations(List<string> organizationsIds)
        {
            var url = baseUrl + "/Locations";
            // The second argument is an empty string here, whereas GetKeyFiles passes its already
            // built query in that position.
            var parameters = GetOrganizationParameters(organizationsIds, "");

            // DoRequest takes the URL, the method, the body (empty for reads), the query string,
            // the headers and a flag; every call in this class passes true as the flag.
            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetLocks(List<string> organizationsIds)
        {
            var url = baseUrl + "/Locks";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        /// <summary>
        /// Overload that adds the lock id as one more path segment, giving "/Locks/{lockId}"; the
        /// id is concatenated unescaped, so it must already be URL-safe.
        /// </summary>
        public async Task<HttpResponseMessage> GetLocks(List<string> organizationsIds, string lockId)
        {
            var url = baseUrl + "/Locks/" + lockId;
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }


        public async Task<HttpResponseMessage> GetLocksWithBatteryStatus(List<string> organizationsIds, int batteryStatus)
        {
            var url = baseUrl + "/Locks/BatteryStatus";
            string parameters = GetOrganizationParameters(organizationsIds, "");
            // The fragment starts with "&" and is appended to the helper's output; for
            // batteryStatus 2 it adds "&batteryStatus=2".
            parameters += "&batteryStatus=" + batteryStatus;

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetKeySafes(List<string> organizationsIds)
        {
            var url = baseUrl + "/KeySafes";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetBluetoothTags(List<string> organizationsIds)
        {
            var url = baseUrl + "/BluetoothTags";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        /// <summary>
        /// No organization filter is applied. The query literal includes its own leading "?", which
        /// shows that the query argument is passed to DoRequest complete.
        /// </summary>
        public async Task<HttpResponseMessage> GetLocksDisconnected()
        {
            var url = baseUrl + "/Locks";

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, "?disconnected=true", GetHeaders(), true);
        }

        /// <summary>
        /// Sends neither a body nor a query, so the result does not depend on any organization
        /// list.
        /// </summary>
        public async Task<HttpResponseMessage> GetParameters()
        {
            var url = baseUrl + "/Locks/Parameters";

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetMedicineCabinets(List<string> organizationsIds)
        {
            var url = baseUrl + "/MedicineCabinets";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetLockAccessSchedules(List<string> organizationsIds)
        {
            var url = baseUrl + "/Locks/AccessSchedules";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetLockKeys(List<string> organizationsIds)
        {
            var url = baseUrl + "/LockKeys";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }
        
        /// <summary>
        /// Same path as GetLockKeys but filtered by "disconnectedLocks=true", a different parameter
        /// name from the "disconnected=true" used on /Locks.
        /// </summary>
        public async Task<HttpResponseMessage> GetLockKeysDisconnected()
        {
            var url = baseUrl + "/LockKeys";

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, "?disconnectedLocks=true", GetHeaders(), true);
        }
        
        public async Task<HttpResponseMessage> GetLockKeysNew(List<string> organizationsIds, string utcTime)
        {
            var url = baseUrl + "/LockKeys/New";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            // utcTime is appended verbatim after "&upToDate=", so the caller chooses its format
            // and must keep it free of characters that would break the query.
            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters + "&upToDate=" + utcTime, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetBlacklists(List<string> organizationsIds)
        {
            var url = baseUrl + "/Blacklists";
            var parameters = GetOrganizationParameters(organizationsIds, "");

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        /// <summary>
        /// Two ids form the path "/Locks/{lockId}/Blacklist/{blacklistId}/ReportUpdated", and
        /// jsonReq travels as the PUT body.
        /// </summary>
        public async Task<HttpResponseMessage> PutBlacklistUpdated(string lockId, string blacklistId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/Blacklist/" + blacklistId + "/ReportUpdated";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Same shape as PutBlacklistUpdated; only the final path segment differs, so the server
        /// tells the two outcomes apart by path rather than by body.
        /// </summary>
        public async Task<HttpResponseMessage> PutBlacklistAlreadyUpdated(string lockId, string blacklistId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/Blacklist/" + blacklistId + "/ReportAlreadyUpdated";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetPassthru(string lockId, string deviceId, string challengeCode)
        {
            var url = baseUrl + "/Locks/" + lockId + "/Passthru";

            // deviceId and challengeCode are concatenated into the query unencoded, so values
            // containing "&" or "=" would split into extra parameters.
            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, "?deviceId=" + deviceId + "&challengeCode=" + challengeCode, GetHeaders(), true);
        }

        /// <summary>
        /// Fetches the key file of one lock by path; GetKeyFiles below fetches several at once,
        /// selected by device and organization.
        /// </summary>
        public async Task<HttpResponseMessage> GetKeyFile(string lockId)
        {
            var url = baseUrl + "/Locks/" + lockId + "/KeyFile";

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> GetKeyFiles(string deviceId, List<string> organizationsIds, bool disconnected)
        {
            var url = baseUrl + "/Locks/KeyFiles";
            // The query starts with the device id, so this parameter is always present even when
            // no other filter applies.
            var parameters = "?deviceId=" + deviceId;

            if (disconnected)
            {
                // With deviceId "d1", disconnected true and an empty organization list, the final
                // query is "?deviceId=d1&disconnected=true".
                parameters += "&disconnected=true";
            }

            // A null list throws a NullReferenceException here, because Count is read before
            // anything else checks it.
            if (organizationsIds.Count > 0)
            {
                // The helper's return value replaces the query, so whatever it does with the
                // prefix decides whether the device and disconnected parts survive.
                parameters = GetOrganizationParameters(organizationsIds, parameters);
            }

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true);
        }

        #endregion GETs

        #region POSTs

        /// <summary>
        /// Sent with PUT, as are the other Upload* reports apart from ReportUploadLogFile, which
        /// uses POST.
        /// </summary>
        public async Task<HttpResponseMessage> ReportUploadSeeds(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/UploadSeeds";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Event-style reports such as pass-through use go out as POST with jsonReq as the body and
        /// an empty query.
        /// </summary>
        public async Task<HttpResponseMessage> ReportPassThruUsed(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportPassthruUsed";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// The offline variant differs only in the path segment "ReportOfflinePassthruUsed"; the
        /// body format is left entirely to the caller.
        /// </summary>
        public async Task<HttpResponseMessage> ReportOfflinePassThruUsed(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportOfflinePassthruUsed";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Pairs with ReportKeyFileAlreadyUpdated below, mirroring the two blacklist report calls
        /// above.
        /// </summary>
        public async Task<HttpResponseMessage> ReportKeyFileUpdated(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/KeyFile/ReportUpdated";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportKeyFileAlreadyUpdated(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/KeyFile/ReportAlreadyUpdated";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// The lock data goes as a PUT body to "UploadData"; the method name and the path segment
        /// differ, so search by path when matching server routes.
        /// </summary>
        public async Task<HttpResponseMessage> ReportUploadLockData(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/UploadData";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportUploadCounters(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/UploadCounters";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportUploadParameters(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/UploadParameters";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Posts to "UploadLogFile", a different endpoint from the "LogFile" path used by
        /// ReportLogFile further down.
        /// </summary>
        public async Task<HttpResponseMessage> ReportUploadLogFile(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/UploadLogFile";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Together with ReportLocked this reports each lock state change as a separate POST to its
        /// own path.
        /// </summary>
        public async Task<HttpResponseMessage> ReportUnlocked(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportUnlocked";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportLocked(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportLocked";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// ReportArrived and ReportWent share one shape and differ only in the final path segment.
        /// </summary>
        public async Task<HttpResponseMessage> ReportArrived(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportArrived";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportWent(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportWent";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Battery state goes out as a PUT, while GetBatteryStatus at the end reads a single lock's
        /// status back with a GET.
        /// </summary>
        public async Task<HttpResponseMessage> ReportBatteryStatus(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportBatteryStatus";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportIsBatteryPowered(string lockId, string jsonReq)
        {
            // The path is "ReportBatteryPowered", without the "Is" in the method name.
            var url = baseUrl + "/Locks/" + lockId + "/ReportBatteryPowered";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportRequiresLiftedDoorHandleBeforeLockingLockReport(string lockId, string jsonReq)
        {
            // The path drops the "LockReport" suffix of the method name; jsonReq is posted
            // unchanged.
            var url = baseUrl + "/Locks/" + lockId + "/ReportRequiresLiftedDoorHandleBeforeLocking";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Sent with POST like the other event reports, with jsonReq as the body and an empty
        /// query.
        /// </summary>
        public async Task<HttpResponseMessage> ReportCommunicationFailed(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportCommunicationFailed";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportLogFile(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/LogFile";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Battery changes are reported with PUT, as are the software version and temperature
        /// reports that follow.
        /// </summary>
        public async Task<HttpResponseMessage> ReportBatteryChanged(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportBatteryChanged";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportSoftwareVersion(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportSoftwareVersion";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportTemperatureValue(string lockId, string jsonReq)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportTemperatureValue";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Started, ended and aborted are three separate POST endpoints, so each phase of a
        /// software update needs its own call.
        /// </summary>
        public async Task<HttpResponseMessage> ReportSoftwareUpdateStartedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportSoftwareUpdateStarted";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonRequest, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportSoftwareUpdateEndedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportSoftwareUpdateEnded ";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonRequest, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportSoftwareUpdateAbortedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportSoftwareUpdateAborted ";

            return await restClient.DoRequest(url, HttpMethod.Post, jsonRequest, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// The B3Fota methods map to "ReportBitByBitFirmwareDistribution…" paths and, unlike the
        /// software update reports, use PUT.
        /// </summary>
        public async Task<HttpResponseMessage> ReportB3FotaSessionEndedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportBitByBitFirmwareDistributionSessionEnded ";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportB3FotaFirmwareAppliedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportBitByBitFirmwareDistributionFirmwareApplied ";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportB3FotaSupportedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportBitByBitFirmwareDistributionSupported ";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// The bootloader version is reported by PUT with the caller's JSON as the body, the same
        /// shape as ReportSoftwareVersion.
        /// </summary>
        public async Task<HttpResponseMessage> ReportBootloaderVersionReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportBootloaderVersion ";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Capability reports such as battery resistor and energy-cost measurement support follow
        /// the same PUT-with-body pattern.
        /// </summary>
        public async Task<HttpResponseMessage> ReportBatteryResistorSupportedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportBatteryResistorSupported ";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders(), true);
        }

        public async Task<HttpResponseMessage> ReportMeasuringEnergyCostSupportedLockReport(string lockId, string jsonRequest)
        {
            var url = baseUrl + "/Locks/" + lockId + "/ReportMeasuringEnergyCostSupported ";

            return await restClient.DoRequest(url, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders(), true);
        }

        /// <summary>
        /// Reads one lock's status by path with no body or query, unlike GetLocksWithBatteryStatus,
        /// which filters by organization and status value.
        /// </summary>
        public async Task<HttpResponseMessage> GetBatteryStatus(string lockId)
        {
            var url = baseUrl + "/Locks/" + lockId + "/BatteryStatus";

            return await restClient.DoRequest(url, HttpMethod.Get, string.Empty, string.Empty, GetHeaders(), true);
        }

        #endregion POSTs
    }
}
