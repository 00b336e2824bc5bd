/*
 * Wraps the digital-key server API for the app. Each fetch method calls one endpoint on ServerApi,
 * passes the status code to VerifyHTTPStatusCode, and only on a passing status reads the body as a
 * string and deserializes it into a response type. The fetch methods fail in two ways. Some return
 * null, and others return a freshly constructed empty response, so a caller must know which kind
 * it is using. Some requests add the DeviceId from the base connector, and GetLockKeys reads the
 * last sync time from settings to ask only for newer keys. SubmitLockReport works the other way:
 * it maps a report model to its JSON request, serializes it, sends it to the endpoint for that
 * report kind and returns only whether the status passed. No method here catches exceptions, so
 * transport and parsing errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;
using DalviDex.AssistedLiving.DigitalKey.Server.Request;
using DalviDex.AssistedLiving.DigitalKey.Server.Response;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Server;
using Xamarin.Forms;

namespace DalviDex.AssistedLiving.DigitalKey.Server
{
    /// <summary>
    /// Typed to IDigitalKeyApi, so ServerApi exposes the digital-key endpoints. The base connector
    /// also provides DeviceId, settingsManager and VerifyHTTPStatusCode, which every method below
    /// relies on.
    /// </summary>
    public class ServerConnection : AbstractAssistedLivingServerConnector<IDigitalKeyApi>
    {
        /// <summary>
        /// Tag passed to Logger.Debug so the messages from SubmitLockReport can be told apart in
        /// the log.
        /// </summary>
        private readonly string DEBUG_TAG = "ServerConnection";

        /// <summary>
        /// The API implementation is not injected by the caller. It is resolved at construction
        /// through Xamarin.Forms DependencyService, so an IDigitalKeyApi must already be registered
        /// with it before this constructor runs.
        /// </summary>
        internal ServerConnection(IDigitalKeyAuthorization assistedLivingAuthorization, ISettingsManager settings)
        : base(assistedLivingAuthorization, settings,
            DependencyService.Get<IDigitalKeyApi>())
        {
        }

        /// <summary>
        /// Returns null when the status check fails. A caller must null-check the result before
        /// using the schedules.
        /// </summary>
        internal async Task<JsonLockAccessSchedulesResponse> GetLockAccessSchedules(List<string> organizations)
        {
            JsonLockAccessSchedulesResponse jsonResponse = null;

            HttpResponseMessage response = await ServerApi.GetLockAccessSchedules(organizations);
            // Same pattern as every fetch below: the body is read only after the status passes. On
            // failure the response content is never read and the initial value is returned.
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                jsonResponse = JsonConvert.DeserializeObject<JsonLockAccessSchedulesResponse>(content);
            }

            return jsonResponse;
        }

        /// <summary>
        /// Unlike the schedule and location calls, the key-file request also sends this device's
        /// DeviceId along with the organization list. The third argument is false here and true in
        /// the disconnected variant. Returns null on a failed status.
        /// </summary>
        internal async Task<JSONGetKeyFilesResponse> GetKeyFiles(List<string> organizations)
        {
            JSONGetKeyFilesResponse Rsp = null;

            HttpResponseMessage response = await ServerApi.GetKeyFiles(DeviceId, organizations, false);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                Rsp = JsonConvert.DeserializeObject<JSONGetKeyFilesResponse>(content);
            }

            return Rsp;
        }

        /// <summary>
        /// Differs from GetKeyFiles only in its arguments: an empty organization list and the flag
        /// set to true. The same response type is deserialized, and the result is null on a failed
        /// status.
        /// </summary>
        internal async Task<JSONGetKeyFilesResponse> GetKeyFilesDisconnected()
        {
            JSONGetKeyFilesResponse Rsp = null;

            HttpResponseMessage response = await ServerApi.GetKeyFiles(DeviceId, new List<string>(), true);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                Rsp = JsonConvert.DeserializeObject<JSONGetKeyFilesResponse>(content);
            }

            return Rsp;
        }

        /// <summary>
        /// Returns straight from inside the status check instead of through a local. The outcome is
        /// the same as the other null-returning fetches: the parsed response on success, null
        /// otherwise.
        /// </summary>
        internal async Task<JSONMedicineCabinetsResponse> GetMedicineCabinets(List<string> organizations)
        {
            HttpResponseMessage response = await ServerApi.GetMedicineCabinets(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<JSONMedicineCabinetsResponse>(content);
            }

            // Reached only when VerifyHTTPStatusCode rejects the status.
            return null;
        }

        /// <summary>
        /// Null-on-failure like GetLockAccessSchedules, but the result is parsed into
        /// LocationsResponse rather than a JSON-prefixed type.
        /// </summary>
        internal async Task<LocationsResponse> GetLocations(List<string> organizations)
        {
            LocationsResponse myRsp = null;

            HttpResponseMessage response = await ServerApi.GetLocations(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                myRsp = JsonConvert.DeserializeObject<LocationsResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// This group of fetches starts from a new empty response instead of null. A failed status
        /// therefore gives an empty object, and the caller cannot tell it apart from an empty
        /// server result.
        /// </summary>
        internal async Task<JsonLocksResponse> GetLocks(List<string> organizations)
        {
            JsonLocksResponse myRsp = new JsonLocksResponse();

            HttpResponseMessage response = await ServerApi.GetLocks(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                // Parses with JsonHelper rather than JsonConvert directly, like the other methods
                // that default to an empty response.
                myRsp = JsonHelper.DeserializeObject<JsonLocksResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// The enum is cast to int for the request. The same value is then written onto every
        /// returned lock.
        /// </summary>
        internal async Task<JsonLocksBatteryStatusResponse> GetLocksWithBatteryStatus(List<string> organizations, BatteryStatus batteryStatus)
        {
            JsonLocksBatteryStatusResponse response = new JsonLocksBatteryStatusResponse();
            HttpResponseMessage httpResponse = await ServerApi.GetLocksWithBatteryStatus(organizations, (int)batteryStatus);

            if (VerifyHTTPStatusCode(httpResponse.StatusCode))
            {
                string content = await httpResponse.Content.ReadAsStringAsync();
                response = JsonHelper.DeserializeObject<JsonLocksBatteryStatusResponse>(content);
                // The loop expects the parsed body to contain a Locks collection. It runs only on
                // the success path, so a failed status returns the empty response untouched.
                foreach (var lks in response.Locks)
                {
                    // Each lock is stamped with the status it was queried for, overwriting
                    // whatever the body held for that field.
                    lks.BatteryStatus = (int)batteryStatus;
                }
            }

            return response;
        }

        /// <summary>
        /// Takes no organization list; the endpoint is called with no arguments. On failure it
        /// returns an empty JsonLocksResponse, the same as GetLocks.
        /// </summary>
        internal async Task<JsonLocksResponse> GetLocksDisconnected()
        {
            JsonLocksResponse myRsp = new JsonLocksResponse();

            HttpResponseMessage response = await ServerApi.GetLocksDisconnected();
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JsonLocksResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// Returns an empty JSONKeysafesResponse, not null, when the status check fails.
        /// </summary>
        internal async Task<JSONKeysafesResponse> GetKeySafes(List<string> organizations)
        {
            JSONKeysafesResponse myRsp = new JSONKeysafesResponse();

            HttpResponseMessage response = await ServerApi.GetKeySafes(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JSONKeysafesResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// Uses JsonHelper like the empty-default group but returns null on failure. Callers have
        /// to null-check it even though it sits among the empty-default methods.
        /// </summary>
        internal async Task<JSONBluetoothTagsResponse> GetBluetoothTags(List<string> organizations)
        {
            HttpResponseMessage response = await ServerApi.GetBluetoothTags(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                return JsonHelper.DeserializeObject<JSONBluetoothTagsResponse>(content);
            }

            return null;
        }


        /// <summary>
        /// When downloadAll is true, all keys for the organizations are requested. Otherwise only
        /// keys newer than the stored sync time are requested. Either way, an empty
        /// LockKeysResponse comes back on a failed status.
        /// </summary>
        internal async Task<LockKeysResponse> GetLockKeys(List<string> organizations, bool downloadAll)
        {
            LockKeysResponse response = new LockKeysResponse();

            // Read on both paths, though only the incremental call uses it. This method only reads
            // the sync timestamp and never stores a new one.
            DateTime lastSyncedTime = settingsManager.GetCoreSetting<DateTime>(DigitalKeySettingTypes.AccessesSyncedTime);

            HttpResponseMessage httpResponse;
            if (downloadAll)
            {
                httpResponse = await ServerApi.GetLockKeys(organizations);
            }
            else
            {
                // The stored time is formatted as an ISO 8601 UTC string by DateTimeHandler before
                // it is sent as the lower bound.
                httpResponse = await ServerApi.GetLockKeysNew(
                    organizations, DateTimeHandler.GetISO8601UTCString(lastSyncedTime));
            }

            if (VerifyHTTPStatusCode(httpResponse.StatusCode))
            {
                string content = await httpResponse.Content.ReadAsStringAsync();
                response = JsonHelper.DeserializeObject<LockKeysResponse>(content);
            }

            return response;
        }

        /// <summary>
        /// Full key download with no organizations or sync time sent. Returns an empty response on
        /// failure, matching GetLockKeys.
        /// </summary>
        internal async Task<LockKeysResponse> GetLockKeysDisconnected()
        {
            LockKeysResponse myRsp = new LockKeysResponse();

            HttpResponseMessage response = await ServerApi.GetLockKeysDisconnected();
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<LockKeysResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// Returns an empty JSONBlacklistResponse when the status check fails.
        /// </summary>
        internal async Task<JSONBlacklistResponse> GetBlacklists(List<string> organizations)
        {
            JSONBlacklistResponse myRsp = new JSONBlacklistResponse();

            HttpResponseMessage response = await ServerApi.GetBlacklists(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JSONBlacklistResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// Takes no arguments; the result defaults to an empty parameter-file response if the
        /// status fails.
        /// </summary>
        internal async Task<JsonParameterFileResponse> GetParameters()
        {
            JsonParameterFileResponse myRsp = new JsonParameterFileResponse();

            HttpResponseMessage response = await ServerApi.GetParameters();
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JsonParameterFileResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// Sends the lock ID, this device's DeviceId and the caller's challenge code together in
        /// one request. The result is an empty JSONPassThruResponse when the status check fails.
        /// </summary>
        internal async Task<JSONPassThruResponse> GetPassthru(string lockId, string challengeCode)
        {
            JSONPassThruResponse myRsp = new JSONPassThruResponse();

            HttpResponseMessage response = await ServerApi.GetPassthru(lockId, DeviceId, challengeCode);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JSONPassThruResponse>(content);
            }

            return myRsp;
        }

        /// <summary>
        /// Unlike the other fetches, this returns a mapped model, not the raw response.
        /// </summary>
        internal async Task<KeyFile> GetKeyFile(string lockId)
        {
            KeyFile keyFileRsp = null;

            HttpResponseMessage response = await ServerApi.GetKeyFile(lockId);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string content = await response.Content.ReadAsStringAsync();
                JSONKeyfileResponse jsonResponse = JsonHelper.DeserializeObject<JSONKeyfileResponse>(content);

                // A successful status with no key file in the body gives null, the same as a
                // failed status. The caller cannot tell the two cases apart.
                if (jsonResponse.KeyFile != null)
                {
                    keyFileRsp = Mapper.MapToModel<JSONKeyFile, KeyFile>(jsonResponse.KeyFile);
                    // The lock ID the caller asked for is copied onto the model after mapping, so
                    // the key file carries that ID.
                    keyFileRsp.ObjectId = lockId;
                }
            }

            return keyFileRsp;

        }

        /// <summary>
        /// Parsed with JsonConvert and null on failure.
        /// </summary>
        internal async Task<JsonBatteryStatusResponse> GetBatteryStatus(string lockId)
        {
            JsonBatteryStatusResponse response = null;
            HttpResponseMessage httpResponse = await ServerApi.GetBatteryStatus(lockId);

            if (VerifyHTTPStatusCode(httpResponse.StatusCode))
            {
                string content = await httpResponse.Content.ReadAsStringAsync();
                response = JsonConvert.DeserializeObject<JsonBatteryStatusResponse>(content);
                // Returning here gives the same value as falling through to the final return.
                return response;
            }

            return response;
        }

        /// <summary>
        /// Sends one lock report and returns true only if VerifyHTTPStatusCode accepts the reply's
        /// status. The reply body is never read. A null lockReportClients makes the foreach throw;
        /// an empty collection sends an empty ClientIds list in the reports that carry one.
        /// </summary>
        internal async Task<bool> SubmitLockReport(LockReport report, LockReportClientCollection lockReportClients)
        {
            HttpResponseMessage response;
            HttpStatusCode statusCode;

            // Built for every report, but only some request types below receive it. The upload,
            // blacklist, software-version, bootloader, battery-powered and door-handle reports are
            // sent without client IDs.
            List<string> clientIds = new List<string>();
            foreach (LockReportClient client in lockReportClients)
            {
                clientIds.Add(client.ClientId);
            }

            // Switches on the runtime type of the report. The first matching case wins, and C#
            // rejects a case that an earlier one already covers. A null report matches no type
            // pattern and falls to default.
            switch (report)
            {
                // Each case follows the same steps: map the report to its request type, set
                // ClientIds where that request has them, serialize to JSON and send it under the
                // report's LockId. Only the status code is kept.
                case UnlockedLockReport _:
                    JSONUnlockedLockReportRequest jsonUnlockedLockReport = Mapper.MapFromModel<JSONUnlockedLockReportRequest>(report);
                    jsonUnlockedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportUnlocked(report.LockId, JsonConvert.SerializeObject(jsonUnlockedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case LockedLockReport _:
                    JSONLockedLockReportRequest jsonlockedLockReport = Mapper.MapFromModel<JSONLockedLockReportRequest>(report);
                    jsonlockedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportLocked(report.LockId, JsonConvert.SerializeObject(jsonlockedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case ArrivedLockReport _:
                    JSONArrivedLockReportRequest jsonArrivedLockReport = Mapper.MapFromModel<JSONArrivedLockReportRequest>(report);
                    jsonArrivedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportArrived(report.LockId, JsonConvert.SerializeObject(jsonArrivedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case WentLockReport _:
                    JSONWentLockReportRequest jsonWentLockReport = Mapper.MapFromModel<JSONWentLockReportRequest>(report);
                    jsonWentLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportWent(report.LockId, JsonConvert.SerializeObject(jsonWentLockReport));
                    statusCode = response.StatusCode;
                    break;
                case BatteryChangeLockReport _:
                    JSONBatteryChangeLockReportRequest jsonBatteryChangeLockReport = Mapper.MapFromModel<JSONBatteryChangeLockReportRequest>(report);
                    jsonBatteryChangeLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportBatteryChanged(report.LockId, JsonConvert.SerializeObject(jsonBatteryChangeLockReport));
                    statusCode = response.StatusCode;
                    break;
                case BatteryStatusLockReport _:
                    JSONBatteryStatusLockReportRequest jsonBatteryStatusLockReport = Mapper.MapFromModel<JSONBatteryStatusLockReportRequest>(report);
                    jsonBatteryStatusLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportBatteryStatus(report.LockId, JsonConvert.SerializeObject(jsonBatteryStatusLockReport));
                    statusCode = response.StatusCode;
                    break;
                case CommunicationFailedLockReport _:
                    JSONCommunicationFailedReportRequest jsonCommunicationFailedLockReport = Mapper.MapFromModel<JSONCommunicationFailedReportRequest>(report);
                    jsonCommunicationFailedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportCommunicationFailed(report.LockId, JsonConvert.SerializeObject(jsonCommunicationFailedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case PassthruUsedLockReport _:
                    JSONPassthruUsedLockReportRequest jsonPassthruUsedLockReport = Mapper.MapFromModel<JSONPassthruUsedLockReportRequest>(report);
                    jsonPassthruUsedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportPassThruUsed(report.LockId, JsonConvert.SerializeObject(jsonPassthruUsedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case OfflinePassthruUsedLockReport _:
                    JSONOfflinePassthruUsedLockReportRequest jsonOfflinePassthruUsedLockReport = Mapper.MapFromModel<JSONOfflinePassthruUsedLockReportRequest>(report);
                    jsonOfflinePassthruUsedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportOfflinePassThruUsed(report.LockId, JsonConvert.SerializeObject(jsonOfflinePassthruUsedLockReport));
                    statusCode = response.StatusCode;
                    break;
                // Two kinds of report have two outcomes each. Their branches are chosen by the
                // report's DidUpdateLock flag.
                case LockBlacklistInstalledVersionLockReport lockBlacklistInstalledVersionLockReport:
                    // Both branches send to the same PutBlacklistUpdated endpoint, with the
                    // blacklist ID as an extra argument. They differ only in the request type
                    // mapped: an update request when the lock was updated, an already-updated
                    // request when it was not.
                    if (lockBlacklistInstalledVersionLockReport.DidUpdateLock)
                    {
                        JSONBlacklistReportUpdateRequest jsonBlacklistReportUpdateRequest = Mapper.MapFromModel<JSONBlacklistReportUpdateRequest>(report);
                        response = await ServerApi.PutBlacklistUpdated(
                            report.LockId, lockBlacklistInstalledVersionLockReport.BlacklistId, JsonConvert.SerializeObject(jsonBlacklistReportUpdateRequest));
                        statusCode = response.StatusCode;
                    }
                    else
                    {
                        JSONBlacklistAlreadyUpdatedRequest jSONBlacklistAlreadyUpdatedRequest =
                            Mapper.MapFromModel<JSONBlacklistAlreadyUpdatedRequest>(report);
                        response = await ServerApi.PutBlacklistUpdated(report.LockId,
                            lockBlacklistInstalledVersionLockReport.BlacklistId,
                            JsonConvert.SerializeObject(jSONBlacklistAlreadyUpdatedRequest));
                        statusCode = response.StatusCode;
                    }
                    break;
                // The opposite of the blacklist case: both branches map the same request type and
                // attach client IDs, but send to different endpoints depending on DidUpdateLock.
                case KeyFileVersionLockReport keyFileVersionLockReport:
                    if (keyFileVersionLockReport.DidUpdateLock)
                    {
                        JSONKeyFileVersionReportRequest jSONKeyFileVersionReportRequest =
                            Mapper.MapFromModel<JSONKeyFileVersionReportRequest>(report);
                        jSONKeyFileVersionReportRequest.ClientIds = clientIds;
                        response = await ServerApi.ReportKeyFileUpdated(report.LockId,
                            JsonConvert.SerializeObject(jSONKeyFileVersionReportRequest));
                        statusCode = response.StatusCode;
                    }
                    else
                    {
                        JSONKeyFileVersionReportRequest jSONKeyFileVersionReportRequest =
                            Mapper.MapFromModel<JSONKeyFileVersionReportRequest>(report);
                        jSONKeyFileVersionReportRequest.ClientIds = clientIds;
                        // Used when DidUpdateLock is false.
                        response = await ServerApi.ReportKeyFileAlreadyUpdated(report.LockId,
                            JsonConvert.SerializeObject(jSONKeyFileVersionReportRequest));
                        statusCode = response.StatusCode;
                    }
                    break;
                // The upload reports from here through UploadLogFile each map to their own request
                // type and endpoint, with no client IDs attached.
                case UploadCountersLockReport _:
                    JSONUploadCountersRequest jsonUploadCountersRequest = Mapper.MapFromModel<JSONUploadCountersRequest>(report);
                    response = await ServerApi.ReportUploadCounters(report.LockId, JsonConvert.SerializeObject(jsonUploadCountersRequest));
                    statusCode = response.StatusCode;
                    break;
                case UploadSeedsLockReport _:
                    JSONUploadSeedsRequest jsonUploadSeedsRequest = Mapper.MapFromModel<JSONUploadSeedsRequest>(report);
                    response = await ServerApi.ReportUploadSeeds(report.LockId, JsonConvert.SerializeObject(jsonUploadSeedsRequest));
                    statusCode = response.StatusCode;
                    break;
                case UploadLockDataLockReport _:
                    JSONUploadLockDataRequest jsonUploadLockDataRequest = Mapper.MapFromModel<JSONUploadLockDataRequest>(report);
                    response = await ServerApi.ReportUploadLockData(report.LockId, JsonConvert.SerializeObject(jsonUploadLockDataRequest));
                    statusCode = response.StatusCode;
                    break;
                case UploadParametersLockReport _:
                    JSONUploadParametersRequest jsonUploadParametersRequest = Mapper.MapFromModel<JSONUploadParametersRequest>(report);
                    response = await ServerApi.ReportUploadParameters(report.LockId, JsonConvert.SerializeObject(jsonUploadParametersRequest));
                    statusCode = response.StatusCode;
                    break;
                case UploadLogFileLockReport _:
                    JSONUploadLogFileReportRequest jsonUploadLogFileReportRequest = Mapper.MapFromModel<JSONUploadLogFileReportRequest>(report);
                    response = await ServerApi.ReportUploadLogFile(report.LockId, JsonConvert.SerializeObject(jsonUploadLogFileReportRequest));
                    statusCode = response.StatusCode;
                    break;
                case IsBatteryPoweredLockReport _:
                    JSONBatteryPoweredLockReportRequest jsonBatteryPoweredLockReportRequest = Mapper.MapFromModel<JSONBatteryPoweredLockReportRequest>(report);
                    response = await ServerApi.ReportIsBatteryPowered(report.LockId, JsonConvert.SerializeObject(jsonBatteryPoweredLockReportRequest));
                    statusCode = response.StatusCode;
                    break;
                case SoftwareVersionLockReport _:
                    JSONLockSoftWareReportRequest jsonLockSoftWareReportRequest = Mapper.MapFromModel<JSONLockSoftWareReportRequest>(report);
                    response = await ServerApi.ReportSoftwareVersion(report.LockId, JsonConvert.SerializeObject(jsonLockSoftWareReportRequest));
                    statusCode = response.StatusCode;
                    break;
                case TemperatureValueLockReport _:
                    JSONTemperatureValueLockReportRequest jsonTemperatureValueLockReportRequest = Mapper.MapFromModel<JSONTemperatureValueLockReportRequest>(report);
                    jsonTemperatureValueLockReportRequest.ClientIds = clientIds;
                    response = await ServerApi.ReportTemperatureValue(report.LockId, JsonConvert.SerializeObject(jsonTemperatureValueLockReportRequest));
                    statusCode = response.StatusCode;
                    break;
                // The request type here has a Json prefix instead of JSON, and no client IDs are
                // set.
                case RequiresLiftedDoorHandleBeforeLockingLockReport _:
                    JsonRequiresLiftedDoorHandleBeforeLockingLockReport jSONRequiresLiftedDoorHandleBeforeLockingLockReport = Mapper.MapFromModel<JsonRequiresLiftedDoorHandleBeforeLockingLockReport>(report);
                    response = await ServerApi.ReportRequiresLiftedDoorHandleBeforeLockingLockReport(
                        report.LockId, JsonConvert.SerializeObject(jSONRequiresLiftedDoorHandleBeforeLockingLockReport));
                    statusCode = response.StatusCode;
                    break;
                case SoftwareUpdateStartedLockReport _:
                    JsonSoftwareUpdateStartedLockReport jsonSoftwareUpdateStartedLockReport = Mapper.MapFromModel<JsonSoftwareUpdateStartedLockReport>(report);
                    jsonSoftwareUpdateStartedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportSoftwareUpdateStartedLockReport
                        (report.LockId, JsonConvert.SerializeObject(jsonSoftwareUpdateStartedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case SoftwareUpdateEndedLockReport _:
                    JsonSoftwareUpdateEndedLockReport jsonSoftwareUpdateEndedLockReport = Mapper.MapFromModel<JsonSoftwareUpdateEndedLockReport>(report);
                    jsonSoftwareUpdateEndedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportSoftwareUpdateEndedLockReport
                        (report.LockId, JsonConvert.SerializeObject(jsonSoftwareUpdateEndedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case SoftwareUpdateAbortedLockReport _:
                    JsonSoftwareUpdateAbortedLockReport jsonSoftwareUpdateAbortedLockReport = Mapper.MapFromModel<JsonSoftwareUpdateAbortedLockReport>(report);
                    jsonSoftwareUpdateAbortedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportSoftwareUpdateAbortedLockReport
                        (report.LockId, JsonConvert.SerializeObject(jsonSoftwareUpdateAbortedLockReport));
                    statusCode = response.StatusCode;
                    break;
                // The three B3Fota reports each have their own request type and endpoint, and each
                // attaches the client IDs.
                case B3FotaFirmwareAppliedLockReport _:
                    JsonB3FotaFirmwareAppliedLockReportRequest jsonB3FotaFirmwareAppliedLockReport = Mapper.MapFromModel<JsonB3FotaFirmwareAppliedLockReportRequest>(report);
                    jsonB3FotaFirmwareAppliedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportB3FotaFirmwareAppliedLockReport(report.LockId, JsonConvert.SerializeObject(jsonB3FotaFirmwareAppliedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case B3FotaSessionEndedLockReport _:
                    JsonB3FotaSessionEndedLockReportRequest jsonB3FotaSessionEndedLockReport = Mapper.MapFromModel<JsonB3FotaSessionEndedLockReportRequest>(report);
                    jsonB3FotaSessionEndedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportB3FotaSessionEndedLockReport(report.LockId, JsonConvert.SerializeObject(jsonB3FotaSessionEndedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case B3FotaSupportedLockReport _:
                    JsonB3FotaSupportedLockReportRequest jsonB3FotaSupportedLockReport = Mapper.MapFromModel<JsonB3FotaSupportedLockReportRequest>(report);
                    jsonB3FotaSupportedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportB3FotaSupportedLockReport(report.LockId, JsonConvert.SerializeObject(jsonB3FotaSupportedLockReport));
                    statusCode = response.StatusCode;
                    break;
                // Sent without client IDs, unlike the B3Fota reports above it.
                case BootloaderVersionLockReport _:
                    JsonBootloaderVersionReportRequest jsonBootloaderVersionReport = Mapper.MapFromModel<JsonBootloaderVersionReportRequest>(report);
                    response = await ServerApi.ReportBootloaderVersionReport(report.LockId, JsonConvert.SerializeObject(jsonBootloaderVersionReport));
                    statusCode = response.StatusCode;
                    break;
                case BatteryResistorSupportedLockReport _:
                    JsonBatteryResistorSupportedLockReportRequest jsonBatteryResistorSupportedLockReport = Mapper.MapFromModel<JsonBatteryResistorSupportedLockReportRequest>(report);
                    jsonBatteryResistorSupportedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportBatteryResistorSupportedLockReport(report.LockId, JsonConvert.SerializeObject(jsonBatteryResistorSupportedLockReport));
                    statusCode = response.StatusCode;
                    break;
                case MeasuringEnergyCostSupportedLockReport _:
                    JsonMeasuringEnergyCostSupportedLockReportRequest jsonMeasuringEnergyCostSupportedLockReport = Mapper.MapFromModel<JsonMeasuringEnergyCostSupportedLockReportRequest>(report);
                    jsonMeasuringEnergyCostSupportedLockReport.ClientIds = clientIds;
                    response = await ServerApi.ReportMeasuringEnergyCostSupportedLockReport(report.LockId, JsonConvert.SerializeObject(jsonMeasuringEnergyCostSupportedLockReport));
                    statusCode = response.StatusCode;
                    break;
                // Any report type not listed above reaches here and throws instead of returning
                // false. A new report subclass therefore needs its own case before it can be
                // submitted.
                default:
                    // The exception message starts with the report's runtime type name. With a
                    // null report, report.GetType() throws NullReferenceException here instead.
                    throw new System.NotSupportedException(report.GetType() + " rapporttypen hanteras inte");
            }

            // statusCode is assigned on every path that does not throw, so it always holds the
            // reply of the one request sent. Failure is logged at debug level only and reported to
            // the caller through the false return.
            if (VerifyHTTPStatusCode(statusCode))
            {
                Logger.Debug(DEBUG_TAG, "SubmitLockReport was successfull");
                return true;
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "SubmitLockReport was unsuccessfull --------------");
                return false;
            }
        }
    }
}
