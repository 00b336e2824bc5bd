/*
 * Signs one timesheet for the current user, choosing a path from the signing method on the user's
 * resource. The Basic path makes one server call and, on success, moves the timesheet from the
 * unsigned list to the signed list. The MobileBankId path starts a server signing session, then a
 * timer polls its status through OnTimerTick. ProcessRequest waits on an AutoResetEvent, which a
 * poll sets on Done or Failed; CancelProcess and a registered core blocker can also set it.
 * SignStatus reports progress text to listeners along the way.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Server;
using SharedResources.Resources;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.PersonalAssistance.Model;
using DalviDex.AssistedLiving.PersonalAssistance.Response;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.PersonalAssistance.Server;

namespace DalviDex.AssistedLiving.PersonalAssistance.Request
{
    public class SignTimesheetRequest : AbstractLoggedInRequest<SignTimesheetResponse, IPersonalAssistanceSupportedCore>
    {
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Runs after the base checks. If the personal-assistance ServerConnection is in any
            // state other than Connected, SERVERUNREACHABLE is thrown before ProcessRequest does
            // any work.
            ServerConnectionState serverConnectionStatus = await Core.ConnectionStatus.GetConnectionStatus<DalviDex.AssistedLiving.PersonalAssistance.Server.ServerConnection>();
            if (serverConnectionStatus != ServerConnectionState.Connected)
            {
                throw new SharedCoreException(SharedCoreErrorCode.SERVERUNREACHABLE);
            }
        }

        /// <summary>
        /// Handlers receive localized status text. When raised from OnTimerTick, they run on a pool
        /// thread.
        /// </summary>
        public event EventHandler<string> SignStatus;

        public string TimesheetId { get; set; } = string.Empty;

        /// <summary>
        /// Sets the longest time the MobileBankId wait may last, 120 seconds by default. If the
        /// event is not signalled within it, ProcessRequest throws TIMEOUT_REACHED.
        /// </summary>
        public TimeSpan SigningTimeout { get; set; } = TimeSpan.FromSeconds(120);

        /// <summary>
        /// Auto-reset, so one Set releases one WaitOne. A Set that comes before the wait begins
        /// stays pending, and the wait then returns at once.
        /// </summary>
        private readonly AutoResetEvent MobileBankIDSigningCompleted = new AutoResetEvent(false);

        private readonly string DEBUG_TAG = "SignTimesheetRequest";

        /// <summary>
        /// Serves as the same key for RegisterCoreBlocker and UnregisterCoreblocker.
        /// </summary>
        private readonly string CORE_BLOCKER_TOKEN = "Havrekaka";

        private SharedCore.Helpers.Timer signingStatusTimer;

        /// <summary>
        /// Written by OnTimerTick and CancelProcess, then read after the wait to decide Success. It
        /// keeps its default value until the first poll stores a result.
        /// </summary>
        private TimesheetSignStatus signingStatus;

        public void CancelProcess()
        {
            // Null-conditional because the timer exists only after the MobileBankId path has
            // started. Setting Failed before releasing the event makes ProcessRequest return
            // Success false instead of waiting until the timeout.
            signingStatusTimer?.Cancel();
            signingStatus = TimesheetSignStatus.Failed;
            MobileBankIDSigningCompleted.Set();
        }

        protected override async Task<SignTimesheetResponse> ProcessRequest()
        {
            Timesheet timesheet = Core.PersonalAssistanceManager.TimesheetManager.GetTimesheetById(TimesheetId);
            // TimesheetId defaults to empty, so an unset id ends here with TIMESHEET_NOT_FOUND.
            if (timesheet == null)
            {
                throw new SharedCoreException(SharedCoreErrorCode.TIMESHEET_NOT_FOUND);
            }
            DalviDex.AssistedLiving.Model.Resource resource = await Core.AssistedLivingManager.Model.GetResourceByObjectId(Core.AssistedLivingManager.Authorization.CurrentUserId);
            // A null resource, or any method other than Basic or MobileBankId, falls through to
            // RESOURCE_SIGN_METHOD_NOT_MATCHING at the end.
            if (resource != null && resource.AssistanceSigningMethod == DalviDex.AssistedLiving.Model.SigningMethod.Basic)
            {
                bool success = await Core.PersonalAssistanceManager.Server.SignTimesheetBasic(Core.AssistedLivingManager.Authorization.CurrentUserId, timesheet.ObjectId);
                if (success)
                {
                    SignStatus?.Invoke(this, SharedResource.TextMobileBandIDSigningDone);
                    Core.PersonalAssistanceManager.TimesheetManager.UnsignedTimesheets.Remove(timesheet);
                    timesheet.Status = TimesheetStatus.Signed;
                    Core.PersonalAssistanceManager.TimesheetManager.SignedTimesheets.Add(timesheet);
                }
                else
                {
                    // On failure the lists and the status are left untouched, and Success is
                    // false.
                    SignStatus?.Invoke(this, SharedResource.TextMobileBandIDSigningFailed);
                }
                return new SignTimesheetResponse
                {
                    Success = success
                };
            }
            else if (resource != null && resource.AssistanceSigningMethod == DalviDex.AssistedLiving.Model.SigningMethod.MobileBankId)
            {
                Logger.Debug(DEBUG_TAG, $"Beginning MobileBankID Signing for timesheet: {TimesheetId}");
                string signingSessionToken = await Core.PersonalAssistanceManager.Server.SignTimesheetMobileBankID(Core.AssistedLivingManager.Authorization.CurrentUserId, timesheet.ObjectId);
                // An empty or whitespace token stops the request before any blocker or timer is
                // created.
                if (string.IsNullOrWhiteSpace(signingSessionToken))
                {
                    Logger.Warn(DEBUG_TAG, $"Failed to receive SigningSession for Timesheet {TimesheetId} , unable to continue");
                    throw new SharedCoreException(SharedCoreErrorCode.TIMESHEET_NOT_FOUND);
                }
                Logger.Debug(DEBUG_TAG, $"MobileBankID Signing started SessionID: {signingSessionToken.MaskWithStars()} for timesheet: {TimesheetId}");
                bool didTimeout = false;

                // The callback ignores its dictionary and only releases the wait, which lets the
                // core end signing early.
                Core.Coreblockers.RegisterCoreBlocker(CORE_BLOCKER_TOKEN,
                    (Dictionary<string, string> _) =>
                    {
                        Logger.Debug(DEBUG_TAG, "Release MobileBankID Signing");
                        MobileBankIDSigningCompleted.Set();
                    });

                // The session token is passed as the timer state, and OnTimerTick reads it back
                // from there.
                signingStatusTimer = new SharedCore.Helpers.Timer(new SharedCore.Helpers.TimerCallback(OnTimerTick), signingSessionToken, 1000, 3000);
                SignStatus?.Invoke(this, SharedResource.TextMobileBandIDSigningPending);
                Logger.Debug(DEBUG_TAG, $"Awaiting signing with Mobile BankID in 3rd party app with timeout: {SigningTimeout}");
                // WaitOne blocks a thread, so it runs inside Task.Run. Its result is negated, so
                // true means no signal arrived within SigningTimeout.
                didTimeout = await Task.Run(() => !MobileBankIDSigningCompleted.WaitOne(SigningTimeout));
                Logger.Debug(DEBUG_TAG, $"3rd party app MobileBankID Signing done (timeout = {didTimeout})");
                // Cleanup runs before the timeout check, so the timer and the blocker are released
                // whether or not the wait timed out.
                signingStatusTimer.Cancel();
                signingStatusTimer.Dispose();
                Core.Coreblockers.UnregisterCoreblocker(CORE_BLOCKER_TOKEN);
                if (didTimeout)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.TIMEOUT_REACHED);
                }
                // Only Done moves the timesheet, and unlike the Basic path it also clears
                // UnapprovedClientActivities. Failed leaves the lists unchanged and gives Success
                // false.
                if (signingStatus == TimesheetSignStatus.Done)
                {
                    Core.PersonalAssistanceManager.TimesheetManager.UnsignedTimesheets.Remove(timesheet);
                    timesheet.Status = TimesheetStatus.Signed;
                    timesheet.UnapprovedClientActivities = false;
                    Core.PersonalAssistanceManager.TimesheetManager.SignedTimesheets.Add(timesheet);
                }
                return new SignTimesheetResponse
                {
                    Success = signingStatus == TimesheetSignStatus.Done
                };
            }
            throw new AssistedLivingException(AssistedLivingErrorCode.RESOURCE_SIGN_METHOD_NOT_MATCHING);
        }

        private void OnTimerTick(object state)
        {
            // A state that is not a string becomes an empty token.
            string signingSessionToken = state as string ?? string.Empty;
            // Wait blocks the timer callback until the poll has stored and handled its status.
            Task.Run(async () =>
            {
                try
                {
                    signingStatus = await Core.PersonalAssistanceManager.Server.SignTimesheetStatus(Core.AssistedLivingManager.Authorization.CurrentUserId, TimesheetId, signingSessionToken);
                    // Pending only reports text and polling goes on. Done and Failed also release
                    // the wait. Any other status is ignored.
                    switch (signingStatus)
                    {
                        case TimesheetSignStatus.Pending:
                            SignStatus?.Invoke(this, SharedResource.TextMobileBandIDSigningPending);
                            break;
                        case TimesheetSignStatus.Failed:
                            SignStatus?.Invoke(this, SharedResource.TextMobileBandIDSigningFailed);
                            MobileBankIDSigningCompleted.Set();
                            break;
                        case TimesheetSignStatus.Done:
                            SignStatus?.Invoke(this, SharedResource.TextMobileBandIDSigningDone);
                            MobileBankIDSigningCompleted.Set();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(DEBUG_TAG, $"Exception when checking status for timesheet signing. Timesheet: {TimesheetId} SessionToken: {signingSessionToken.MaskWithStars()}. Exception: {ex}", ex);
                    // Only an invalid sign session ends the wait as failed. Other exceptions are
                    // logged with the token masked and leave the wait running, so it ends on a
                    // later poll or at the timeout.
                    if(ex is AssistedLivingException assistedLivingException && assistedLivingException.GetEnumErrorCode() == AssistedLivingErrorCode.SIGN_SESSION_INVALID)
                    {
                        SignStatus?.Invoke(this, SharedResource.TextMobileBandIDSigningFailed);
                        MobileBankIDSigningCompleted.Set();
                    }
                }
            }).Wait();
        }
    }
}
