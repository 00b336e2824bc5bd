/*
 * Handles requests that a partner app sends through an integration transport, and answers each one
 * through that same transport. Every answer carries a response action, a numeric code and the
 * caller's bundle echoed back. The handlers that show pages or call the backend first await
 * ConcurrentActionMutex, a one-slot semaphore, so they run one at a time. Each then checks the
 * overlay permission and that the integration service is running, starting it from the stored
 * partner package name if needed, and does its work; in finally it resets the core status text and
 * releases the semaphore. Page-driven handlers push a page and block on an AutoResetEvent that the
 * page's completion or failure callbacks set, with a timeout. Errors go through
 * HandleCoreException, which picks the response code from the exception type and its error code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using SharedCore;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Response;
using SharedResources.Resources;
using SharedUI;
using SharedUI.Navigation;
using SharedUI.Pages;
using SharedUI.Popup;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Model.Views;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using TellaRen;
using TellaRen.Exceptions;
using TellaRen.Request;
using TellaRen.Response;
using TellaRen.Settings;
using DalviDexSharedUI;
using DalviDexPIUI;
using DalviDexPIUI.Pages;
using DalviDexPIUI.Viewmodels;
using Xamarin.Forms;

namespace DalviDex.Integration.DalsaTra
{
    /// <summary>
    /// Per-instance state shared by all handlers: PartnerPackageName, IsServiceBound,
    /// OngoingConcurrentAction and the semaphore. Handlers read and write these fields directly, so
    /// their order of calls matters. For example, PartnerPackageName stays empty in responses until
    /// StartIntegrationService or the auto-start in VerifyServiceRunning sets it.
    /// </summary>
    public class DalsaTraIntegrationApi : AbstractDalsaTraIntegrationApiTransport, IDalsaTraIntegrationApi
    {
        /// <summary>
        /// Set by StartIntegrationService and by the auto-start in VerifyServiceRunning. It is
        /// passed as the package argument on every response except the service-not-running one,
        /// which sends an empty string.
        /// </summary>
        public string PartnerPackageName { get; set; } = string.Empty;
        
        private const string DEBUG_TAG = "DalsaTraIntegrationApi";

        /// <summary>
        /// Only OperateDevice writes this: it sets it once its checks pass and clears it in its
        /// finally block. OperateDevice reads it before awaiting the semaphore, to spot a second
        /// operation request that arrives while one is in progress.
        /// </summary>
        internal string OngoingConcurrentAction { get; set; } = string.Empty;
        internal ConcurrentObservableList<string> QueuedConcurrentActionList { get; set; } = new ConcurrentObservableList<string>();
        
        /// <summary>
        /// An initial count of 1 makes this a mutual-exclusion lock. Each locked handler awaits it
        /// inside its try and releases it in finally, so an early return after a failed check still
        /// frees it. While a handler waits on its page, every later locked handler queues behind it
        /// until that wait ends.
        /// </summary>
        internal SemaphoreSlim ConcurrentActionMutex { get; set; } = new SemaphoreSlim(1);
        
        /// <summary>
        /// Every response, focus and move-back call in the handlers goes through
        /// dalsaTraIntegrationTransport, which this class uses but does not declare.
        /// </summary>
        public DalsaTraIntegrationApi(IDalsaTraIntegrationTransport dalsaTraIntegrationTransport) : base(dalsaTraIntegrationTransport)
        {
        }

        // Only one instance of service will ever be running, so this is safe
        public bool IsServiceBound { get; set; }

        /// <summary>
        /// Static, so one popup object serves all instances and every repeated duplicate operation
        /// request. OperateDevice creates it on first need and pushes it only when it is not
        /// already on the popup stack, so repeated duplicates never stack copies.
        /// </summary>
        internal static ShowMessagePopupPage OngoingProcessPopup { get; set; }

        #region DalsaTra Integration API Methods
        /// <summary>
        /// Brings the app forward on a loading page and shows a registration popup. It then blocks
        /// for up to 10 minutes until either RegistrationCompleted answers code 0 with the new
        /// token, or RegistrationFailed answers code 2 with the error message. A timeout or any
        /// thrown exception is answered from the catch block, with 2 as the fallback code.
        /// </summary>
        public async Task Register(string licenseKey, string phoneName, string phoneNumber, object passOnPartnerBundle, string partnerDeviceId = "")
        {
            try
            {
                await ConcurrentActionMutex.WaitAsync();
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_Register");
                // Either check may already have answered the caller, so a false result just
                // returns; the finally block still releases the semaphore.
                if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.REGISTER", passOnPartnerBundle) || !await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }
                Logger.Info(DEBUG_TAG, "Registering integration App");

                // Starts unsignalled. Only the two popup callbacks below set it, and that ends the
                // Task.Run wait further down.
                AutoResetEvent waitForRegistration = new AutoResetEvent(false);

                // Closing the flyout and pushing the loading page first puts the app in the
                // foreground with a neutral page beneath the registration popup.
                PIUI.Current.FlyoutPage.IsPresented = false;
                await LoadAndFocus();

                DalviDexSharedUI.Pages.PerformRegistrationPage performRegistrationPage =
                    new DalviDexSharedUI.Pages.PerformRegistrationPage(licenseKey, phoneName, phoneNumber, partnerDeviceId, false);
                await performRegistrationPage.InitializePage();
                // Both callbacks await MoveBack and the response before calling Set. The caller is
                // therefore answered before Register's wait returns and before the semaphore is
                // released.
                performRegistrationPage.RegistrationCompleted += async (sender, e) =>
                {
                    await MoveBack();
                    await dalsaTraIntegrationTransport.SendRegistrationResponse("se.renrito.broadcast.partner.RSP_REGISTER", 0, passOnPartnerBundle, "New Token attached", PartnerPackageName, e.Token);
                    waitForRegistration.Set();
                };
                performRegistrationPage.RegistrationFailed += async (sender, e) =>
                {
                    await MoveBack();
                    await dalsaTraIntegrationTransport.SendRegistrationResponse("se.renrito.broadcast.partner.RSP_REGISTER", 2, passOnPartnerBundle, e.Message, PartnerPackageName, string.Empty);
                    waitForRegistration.Set();
                };

                await PIUI.Current.NavigationService.PushPopupAsync(performRegistrationPage);

                // Set after the popup is pushed, so the state changes only once registration is
                // actually on screen.
                PIUI.Current.AppState = AppState.Absent;

                // WaitOne blocks a thread, so it runs on a pool thread through Task.Run and the UI
                // stays free to drive the popup. A false result means 10 minutes passed with
                // neither callback, and the timeout exception below is answered by the catch block
                // with code 2.
                bool waitForRegistrationResult = await Task.Run(() => waitForRegistration.WaitOne(TimeSpan.FromMinutes(10)));
                if (!waitForRegistrationResult)
                {
                    throw new TimeoutException("Registration timed out!");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed to register app: {ex}", ex);
                // MoveBack restores the main page only when UI cleanup is allowed.
                // HandleCoreException may replace the fallback code 2: for example, a
                // SharedCoreException with NoProfile is answered with the not-logged-in code
                // instead.
                await MoveBack();
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_REGISTER", 2, passOnPartnerBundle);
            }
            finally
            {
                ConcurrentActionMutex.Release();
            }
        }
        
        /// <summary>
        /// Sends an IntegrationLoginRequest built from the token and username, then tries
        /// PrepareForSuspensionRequest, and answers RSP_LOGIN. The answer is code 0, or the
        /// deprecated-version code if the login raised its warning event. The status text is
        /// forwarded to the transport notification only while this handler runs.
        /// </summary>
        public async Task Login(string token, string username, string password, object passOnPartnerBundle)
        {
            try
            {
                await ConcurrentActionMutex.WaitAsync();
                
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextIntentStatusLogin));
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_Login");
                if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.LOGIN", passOnPartnerBundle) || !await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }
                Logger.Info(DEBUG_TAG, $"Login as {username} with { password.MaskWithStars()}");

                // While subscribed, each core status message is forwarded to the transport
                // notification. The finally block unsubscribes; after an early return that happens
                // before this line, removing a handler that was never added is a no-op for C#
                // events.
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.CoreStatusUpdate += RenritoAPI_CoreStatusUpdate;

                bool hasDeprecatedVersion = false;

                IntegrationLoginRequest integrationLoginRequest = new IntegrationLoginRequest
                {
                    Token = token,
                    Username = username
                };

                // If the request raises DeprecatedVersionWarning while it is processed, this
                // handler only records a flag. The flag is read after both requests have finished,
                // to choose the success code.
                integrationLoginRequest.DeprecatedVersionWarning +=
                    (sender) =>
                    {
                        hasDeprecatedVersion = true;
                        return Task.CompletedTask;
                    };
                
                await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<IntegrationLoginRequest, LoginResponse>(integrationLoginRequest);
                // Prepare for suspension
                try
                {
                    await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<PrepareForSuspensionRequest, PrepareForSuspensionResponse>(new PrepareForSuspensionRequest());
                }
                catch (Exception e)
                {
                    if (e is TellaRenException dalviDexE)
                    {
                        Logger.Info(DEBUG_TAG, $"Unable to prepare app for suspension, due to: {dalviDexE.GetEnumErrorCode()}");
                    }
                    else if (e is SharedCoreException sharedE)
                    {
                        Logger.Info(DEBUG_TAG, $"Unable to prepare app for suspension, due to: {sharedE.GetEnumErrorCode()}");
                    }
                    else
                    {
                        Logger.Error(DEBUG_TAG, $"Unable to prepare app for suspension, due exception: {e}", e);
                    }
                }

                Logger.Info(DEBUG_TAG, "Login complete!");

                PIUI.Current.AppState = AppState.Ready;
                // Code 0 is the plain success. A recorded deprecation warning replaces it with the
                // contract's deprecated-version code.
                int loginResult = 0;
                
                if (hasDeprecatedVersion)
                {
                    loginResult = DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_LOGIN_OK_WARNING_DEPRECATEDVERSION;
                }

                dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_LOGIN", loginResult, passOnPartnerBundle, string.Empty, PartnerPackageName);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed to log in: {ex}", ex);
                
                // HandleCoreException uses this code only on its challenge and default branches.
                // Trace: a SharedCoreException with LicenseExpired sets 12; that error code
                // matches no explicit case in HandleCoreException, so its default branch sends 12.
                // NoProfile would still send the not-logged-in code.
                var errorCode = 1;

                if (ex is SharedCoreException sharedCoreException)
                {
                    if (sharedCoreException.GetEnumErrorCode() == SharedCoreErrorCode.LicenseExpired)
                    {
                        errorCode = 12; 
                    }
                }
                
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_LOGIN", errorCode, passOnPartnerBundle);
            }
            finally
            {
                // Runs on every exit path, including an early return from a failed check, so the
                // status always ends on the ready-for-partner message.
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextPiIsReadyGotoPartnerApp));
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.CoreStatusUpdate -= RenritoAPI_CoreStatusUpdate;
                ConcurrentActionMutex.Release();
            }
        }

        /// <summary>
        /// Runs without the semaphore. The overlay check is the only gate; the service check is not
        /// used here, since this call starts the service.
        /// </summary>
        public async Task StartIntegrationService(string partnerPackageName, object passOnPartnerBundle)
        {
            DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_StartIntegrationService");
            if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.START_SERVICE", passOnPartnerBundle))
            {
                return;
            }
            
            Logger.Info(DEBUG_TAG, "Starting integration service");

            PartnerPackageName = partnerPackageName;
            // Persisting the name lets VerifyServiceRunning restore it and auto-start the service
            // in a later session where IsServiceBound is false.
            await SharedEssentials.GetSecureStorage.SetAsync("PartnerPackageName", partnerPackageName);
            
            // The flag keeps a repeated call from starting the transport service twice. The
            // package name is still overwritten and an OK response is still sent either way.
            if (!IsServiceBound)
            {
                IsServiceBound = true;
                await dalsaTraIntegrationTransport.StartIntegrationService();
            }
            else
                Logger.Info(DEBUG_TAG, "Service already started");

            dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_START_SERVICE", DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK, passOnPartnerBundle, string.Empty, PartnerPackageName);
        }

        /// <summary>
        /// Only clears IsServiceBound and stops the transport service; the stored package name is
        /// kept. The next handler that passes through VerifyServiceRunning will therefore
        /// auto-start the service again.
        /// </summary>
        public async Task StopIntegrationService(object passOnPartnerBundle)
        {
            DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_StopIntegrationService");
            Logger.Info(DEBUG_TAG, "Stopping integration service");

            if (IsServiceBound)
            {
                IsServiceBound = false;
                await dalsaTraIntegrationTransport.StopIntegrationServiceResponse();
            }
            else
                Logger.Info(DEBUG_TAG, "Already stopped");

            dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_STOP_SERVICE", DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK, passOnPartnerBundle, string.Empty, PartnerPackageName);
        }
        
        [Obsolete("RenritoManager upgrade is no more")]
        public async Task CheckUpdate(object passOnPartnerBundle)
        {
            DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_CheckUpdate");
            // Only the service check runs here; there is no overlay check or semaphore.
            if (!await VerifyServiceRunning(passOnPartnerBundle))
            {
                return;
            }
            Logger.Info(DEBUG_TAG, "Checking update");
            try
            {
                // A missing CoreInfo throws MissingCoreInformation. HandleCoreException answers
                // that with code 4 and "Invalid Token Id", not the 10 passed in.
                if (DalviDexSharedUI.AbstractDalviDexSharedUI.Core.CoreInfo == null)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.MissingCoreInformation);
                }

                dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_CHK_UPDATE", 10, passOnPartnerBundle, string.Empty, PartnerPackageName);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed checking update: {ex}", ex);
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_CHK_UPDATE", 10, passOnPartnerBundle);
            }
        }
        
        /// <summary>
        /// Runs three backend calls in order. It looks up the client by the single external id,
        /// lists that client's locks, then registers a battery change for the first client and its
        /// first lock. It answers code 0 on success and code 10 when the client or the lock is
        /// missing.
        /// </summary>
        public async Task ChangeBattery(string token, string externalClientId, object passOnPartnerBundle)
        {
            try
            {
                await ConcurrentActionMutex.WaitAsync();
                
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextIntentStatusChangeBattery));
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_ChangeBattery");
                if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.CHANGE_BATTERY", passOnPartnerBundle) || !await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }
                Logger.Info(DEBUG_TAG, "Changing battery for client: " + externalClientId.MaskWithStars());

                // Find client
                GetClientsResponse getClientsResponse = await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsByExternalIdsRequest, GetClientsResponse>(new GetClientsByExternalIdsRequest
                {
                    Token = token,
                    ExternalIds = new List<string> {externalClientId}
                });

                // A null response and an empty client list both lead to the not-found answer. Any
                // exception from the lookups or the change request goes to the catch block
                // instead.
                if (getClientsResponse != null && getClientsResponse.Clients.Count > 0)
                {
                    Client client = getClientsResponse.Clients.ToArray()[0];
                    
                    // Find locks
                    GetLocksResponse getLocksResponse = await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<GetLocksByClientRequest, GetLocksResponse>(new GetLocksByClientRequest
                    {
                        Token = token,
                        ClientId = client.ObjectId
                    });

                    // Any further locks the client has are ignored; only the first one returned
                    // receives the battery change.
                    if (getLocksResponse != null && getLocksResponse.Locks.Count > 0)
                    {
                        AssistedLiving.DigitalKey.Model.Lock lockObject = getLocksResponse.Locks.ToArray()[0];
                        
                        // Change battery on lock
                        await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<BatteryChangeRequest, BatteryChangeResponse>(new BatteryChangeRequest
                        {
                            Token = token,
                            LockId = lockObject.ObjectId,
                            ClientId = client.ObjectId
                        });
                        Logger.Info(DEBUG_TAG, "Changed battery!");
                        
                        // Respond with success
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_CHANGE_BATTERY", 0, passOnPartnerBundle, "Registered battery change", PartnerPackageName);
                    }
                    else
                    {
                        Logger.Warn(DEBUG_TAG, "Missing lock for client " + client.ExternalId.MaskWithStars());
                        var response = $"No locks found for client: {client.ExternalId.MaskWithStars()}";

                        // Respond with not found
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_CHANGE_BATTERY", 10, passOnPartnerBundle, response, PartnerPackageName);
                    }
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, "No such client found for external id: " + externalClientId);
                    var response = $"No client found for requested id: {externalClientId}";
                    // Respond with not found
                    dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_CHANGE_BATTERY", 10, passOnPartnerBundle, response, PartnerPackageName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed registering battery change: {ex}", ex);
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_CHANGE_BATTERY", 10, passOnPartnerBundle);
            }
            finally
            {
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextPiIsReadyGotoPartnerApp));
                ConcurrentActionMutex.Release();
            }
        }
        
        /// <summary>
        /// Verifies the token, then reads client device-count views from the digital key model and
        /// keeps those whose external id was requested. Each kept client gets a numeric type, and
        /// the ids and types go back as two parallel lists. A null id array is treated as empty,
        /// which sends two empty lists.
        /// </summary>
        public async Task CheckLocks(string token, string[] externalClientIds, object passOnPartnerBundle)
        {
            try
            {
                await ConcurrentActionMutex.WaitAsync();
                
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextIntentStatusCheckLock));
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_CheckLocks");

                if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.CHK_LOCK", passOnPartnerBundle) || !await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }

                // Verify the token we have from the dalsatra, should be pending authentication and pending license. This request covers both
                await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<VerifyAutheicationRequest, GenericResponse>(new VerifyAutheicationRequest
                {
                    Token = token
                });

                // Keep track of time taken, for debugging purposes
                Stopwatch stopWatch = Stopwatch.StartNew();
                // Logged before the null replacement below, which is why it needs ?. and ?? 0.
                Logger.Info(DEBUG_TAG, $"Checking locks for {externalClientIds?.Length ?? 0} clients");
                
                if (externalClientIds == null)
                {
                    externalClientIds = Array.Empty<string>();
                }

                List<string> foundClientExternalIds = new List<string>();
                List<int> foundClientObjectTypes = new List<int>();
                Logger.Info(DEBUG_TAG, $"Checking lock for {externalClientIds.Length} external ids");

                // Get list of all clients and their locks
                var clientsAmountOfDevicesViews = await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model.GetClientsAmountOfDevicesView();
                
                // The above query is non case sensitive, so we need to do an extra step to match the case
                var matchedClientsAmountOfDevicesViews = clientsAmountOfDevicesViews.FindAll(x => externalClientIds.Contains(x.ClientExternalId));
                
                // The filter uses default string equality, which is ordinal and case-sensitive, so
                // a view with "AB12" does not match a requested "ab12". Results follow the order
                // of the view list, not the order of the request.
                foreach (ClientsAmountOfDevicesView view in matchedClientsAmountOfDevicesViews)
                {
                    // The first nonzero count in check order decides the type: lock 1, bluetooth
                    // tag 2, keysafe 4, location 3, medic 3, and 0 when all counts are zero.
                    // Example: lock 0, tag 3, keysafe 1 gives 2.
                    int clientType = 0;

                    if (view.LockCount > 0)
                    {
                        clientType = 1;
                    }
                    else if (view.BluetoothTagCount > 0)
                    {
                        clientType = 2;
                    }
                    else if (view.KeysafeCount > 0)
                    {
                        clientType = 4;
                    }
                    else if (view.LocationCount > 0)
                    {
                        clientType = 3;
                    }    
                    else if (view.MedicCount > 0)
                    {
                        clientType = 3;
                    }

                    // Both lists grow together, so index i in each describes the same client.
                    // Requested ids with no matching view are left out of both lists.
                    foundClientExternalIds.Add(view.ClientExternalId);
                    foundClientObjectTypes.Add(clientType);
                }

                stopWatch.Stop();
                Logger.Info(DEBUG_TAG, $"Checked locks finished, time taken: {stopWatch.ElapsedMilliseconds} ms ! Clients found: {foundClientExternalIds.Count}");
                
                await dalsaTraIntegrationTransport.SendCheckLocksResponse(passOnPartnerBundle, PartnerPackageName, foundClientExternalIds, foundClientObjectTypes);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed checking lock: {ex}", ex);
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_CHK_LOCK", 10, passOnPartnerBundle);
            }
            finally
            {
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextPiIsReadyGotoPartnerApp));
                ConcurrentActionMutex.Release();
            }
        }

        /// <summary>
        /// Requests all clients with an empty search filter and answers with their external ids, in
        /// response order. An empty client list sends an empty list; any exception is answered with
        /// code 10 unless HandleCoreException maps it to another code.
        /// </summary>
        public async Task GetCustomers(string token, object passOnPartnerBundle)
        {
            try
            {
                await ConcurrentActionMutex.WaitAsync();
                
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextIntentStatusGetCustomers));
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_GetCustomers");
                if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.GET_CUSTOMERS", passOnPartnerBundle) || !await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }
                Logger.Info(DEBUG_TAG, "Getting customers");
                GetClientsRequest request = new GetClientsRequest
                {
                    Token = token,
                    ClientSearchFilter = string.Empty
                };
                GetClientsResponse getClientsResponse = await DalviDexSharedUI.AbstractDalviDexSharedUI.Core.ProcessRequest<GetClientsRequest, GetClientsResponse>(request);
                Logger.Info(DEBUG_TAG, "Got customers!");
                
                List<string> externalIds = new List<string>();

                foreach (var client in getClientsResponse.Clients)
                {
                    externalIds.Add(client.ExternalId);
                }
                
                await dalsaTraIntegrationTransport.SendGetCustomersResponse(passOnPartnerBundle, PartnerPackageName, externalIds);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed getting customers: {ex}", ex);
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_GET_CUSTOMERS", 10, passOnPartnerBundle);
            }
            finally
            {
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextPiIsReadyGotoPartnerApp));
                ConcurrentActionMutex.Release();
            }
        }

        /// <summary>
        /// Lets the user operate a device on one client's page when the external id resolves, or
        /// from the full client list otherwise. The request stays open until the page reports
        /// cancel, completion or failure. Each of those outcomes answers the caller and signals
        /// waitForOperation, and a wait loop below holds the semaphore until then.
        /// </summary>
        public async Task OperateDevice(string token, object passOnPartnerBundle, string externalClientId, DalsaTraIntegrationIntentContract.OperationType operationType)
        {
            // This check runs before awaiting the semaphore, so a second operation request is
            // answered at once with code 10 instead of queuing behind the first one, which can
            // wait a long time. The app is also refocused so the user sees the ongoing operation.
            if (OngoingConcurrentAction == "se.renrito.broadcast.partner.BT_OP")
            {
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_OngoingOperateDevice");
                Logger.Info(DEBUG_TAG,
                    "BT_OP is sent while another BT_OP is ongoing. Ignoring the new intent and continuing on the old one since user might have forgotten to complete it.");
                dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_BT_OP", 10, passOnPartnerBundle, string.Empty, PartnerPackageName);
                dalsaTraIntegrationTransport.Focus();

                if (OngoingProcessPopup == null)
                {
                    OngoingProcessPopup = new ShowMessagePopupPage(SharedResource.TextPIOngoingOperationHeader, 
                                                                    SharedResource.TextPIOngoingOperationMessage, 
                                                                    SharedResource.ButtonOk);
                }

                if (!SharedAppUI.Current.NavigationService.PopupStack.Contains(OngoingProcessPopup))
                {
                    await SharedAppUI.Current.NavigationService.PushPopupAsync(OngoingProcessPopup, true);
                }
                
                return;
            }

            // Shared by the three local functions below. Each one answers the caller first and
            // then calls Set, which ends the wait loop.
            AutoResetEvent waitForOperation = new AutoResetEvent(false);

            async Task OperationCancelled()
            {
                await MoveBack();
                dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_BT_OP", DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_CANCELLED, passOnPartnerBundle,
                    string.Empty, PartnerPackageName);
                waitForOperation.Set();
            }

            // A non-blank device name is sent through the BT_OP success response that carries it.
            // A blank or null name gets the generic OK on the same action.
            async Task OperationCompleted(string deviceControlled)
            {
                await MoveBack();

                if (!string.IsNullOrWhiteSpace(deviceControlled))
                {
                    await dalsaTraIntegrationTransport.SendBtOpSuccessResponse(passOnPartnerBundle,
                        PartnerPackageName, deviceControlled);
                }
                else
                {
                    dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_BT_OP", DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK,
                        passOnPartnerBundle,
                        string.Empty, PartnerPackageName);
                }

                waitForOperation.Set();
            }

            async Task OperationFailed(Exception exception)
            {
                await MoveBack();

                HandleCoreException(exception, "se.renrito.broadcast.partner.RSP_BT_OP", 10, passOnPartnerBundle);
                waitForOperation.Set();
            }
            
            try
            {
                await ConcurrentActionMutex.WaitAsync();

                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextIntentStatusOperateDevice));
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_OperateDevice");

                if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.BT_OP", passOnPartnerBundle) || !await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }

                // Set only after both checks pass, so a request they reject never makes later
                // operation requests look like duplicates. The finally block clears it.
                OngoingConcurrentAction = "se.renrito.broadcast.partner.BT_OP";
                Logger.Info(DEBUG_TAG, "OperateDevice");
                SharedAppUI.SetAppToken(token);

                Client selectedClient = null;

                // A blank id, or a lookup that finds no client, leaves selectedClient null and
                // falls through to the client-list branch. A lookup that throws goes to the catch
                // block instead.
                if (!string.IsNullOrWhiteSpace(externalClientId))
                {
                    GetClientsResponse getClientsResponse =
                        await DalviDexSharedUI.AbstractDalviDexSharedUI.Core
                            .ProcessRequest<GetClientsByExternalIdsRequest, GetClientsResponse>(
                                new GetClientsByExternalIdsRequest
                                {
                                    Token = token,
                                    ExternalIds = new List<string> { externalClientId }
                                });

                    if (getClientsResponse != null && getClientsResponse.Clients.Count > 0)
                    {
                        selectedClient = getClientsResponse.Clients.ToArray()[0];
                    }
                    else
                    {
                        Logger.Info(DEBUG_TAG,
                            $"Failed to find Client with ExternalID {externalClientId.MaskWithStars()}, moving on to full ClientList");
                    }
                }

                // The page callbacks capture this flag and set it after answering. The loop also
                // sets it itself when the event fires or before throwing on a timeout.
                bool completedOperation = false;

                if (selectedClient != null)
                {
                    Logger.Info(DEBUG_TAG, "Starting BT_OP for client " + selectedClient.ObjectId);
                    // The restriction comes from the operation type. For example, VisitStarted
                    // becomes OnlyForStartVisit, and Default becomes ShowEverything.
                    SelectedClientPage selectedClientPage = new SelectedClientPage(selectedClient,
                        OperationTypeToDeviceControlRestriction(operationType));
                    selectedClientPage.PageCancelled += async (sender, e) =>
                    {
                        await OperationCancelled();
                        completedOperation = true;
                    };

                    selectedClientPage.LockControlCompleted += async (sender, deviceControlled) =>
                    {
                        await OperationCompleted(deviceControlled);
                        completedOperation = true;
                    };

                    selectedClientPage.PageFailed += async (sender, exception) =>
                    {
                        await OperationFailed(exception);
                        completedOperation = true;
                    };


                    // The order is the same in both branches: close the flyout, push the loading
                    // page and focus, wait until the app is awake, show progress while the page
                    // initializes, push the page, hide progress.
                    PIUI.Current.FlyoutPage.IsPresented = false;
                    await LoadAndFocus();

                    await SharedAppUI.WaitUntilAppIsAwake();

                    await (PIUI.Current.NavigationService).ShowProgress("Loading...", false, true);
                    await selectedClientPage.InitializePage();
                    await SharedAppUI.Current.NavigationService.PushAsync(selectedClientPage);
                    await (PIUI.Current.NavigationService).HideProgress();

                }
                else
                {
                    // Only Default may fall back to the full list. Any other type without a found
                    // client throws NoClientFound, which HandleCoreException answers with code 5.
                    if (operationType != DalsaTraIntegrationIntentContract.OperationType.Default)
                    {
                        Logger.Info(DEBUG_TAG, $"No Client Found. OperationType is {externalClientId.MaskWithStars()}, this isnt allowed without a found client" );
                        throw new AssistedLivingException(AssistedLivingErrorCode.NoClientFound);
                    }

                    var clientsListPage = new ClientsListPage();

                    clientsListPage.PageCancelled += async (sender, e) =>
                    {
                        await OperationCancelled();
                        completedOperation = true;
                    };

                    clientsListPage.LockControlCompleted += async (sender, deviceControlled) =>
                    {
                        await OperationCompleted(deviceControlled);
                        completedOperation = true;
                    };

                    clientsListPage.PageFailed += async (sender, exception) =>
                    {
                        await OperationFailed(exception);
                        completedOperation = true;
                    };

                    PIUI.Current.FlyoutPage.IsPresented = false;
                    await LoadAndFocus();

                    await SharedAppUI.WaitUntilAppIsAwake();

                    await (PIUI.Current.NavigationService).ShowProgress("Loading...", false, true);
                    await clientsListPage.InitializePage();
                    await SharedAppUI.Current.NavigationService.PushAsync(clientsListPage);
                    await (PIUI.Current.NavigationService).HideProgress();
                }

                // Each pass waits up to 5 minutes. A signal ends the loop. A timeout with
                // AllowUICleanUp true throws, and the catch block answers code 10. A timeout with
                // it false loops again, with no limit on passes. Example: the UI is still busy at
                // 5 and 10 minutes and the user finishes at 12, so the third pass returns
                // signalled with loopAmounts at 2.
                int loopAmounts = 0;
                
                while (!completedOperation)
                {
                    bool timedOut = !await Task.Run(() => waitForOperation.WaitOne(TimeSpan.FromMinutes(5)));
                    
                    Logger.Info(DEBUG_TAG, $"Operation event has been set. Status: Timedout = {timedOut}, completedOperation = {completedOperation}, AllowUICleanup = {PIUI.AllowUICleanUp}, LoopAmount = {loopAmounts}");

                    if (timedOut)
                    {
                        Logger.Info(DEBUG_TAG, "We timed out during operation...");

                        if (PIUI.AllowUICleanUp)
                        {
                            Logger.Info(DEBUG_TAG, "...Ui is idle, throw timeout");
                            completedOperation = true;
                            throw new TimeoutException("Operate Device timed out!");
                        }

                        Logger.Info(DEBUG_TAG, $"...Ui is NOT idle. We probably have an ongoing operation. Loop again... Count: {loopAmounts}");
                    }
                    else
                    {
                        Logger.Info(DEBUG_TAG, "Operation completed, aborting loop...");
                        completedOperation = true;
                        continue;
                    }

                    loopAmounts++;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed to operate device: {ex}", ex);
                // Exceptions from the lookups, page setup, the NoClientFound check or the timeout
                // end up here. The main page is restored when cleanup is allowed, and the code is
                // 10 unless HandleCoreException maps the exception to another code.
                await MoveBack();
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_BT_OP", 10, passOnPartnerBundle);
            }
            finally
            {
                // Clearing this on every exit path, before the semaphore is released, lets the
                // next operation request take the normal path instead of the duplicate branch.
                OngoingConcurrentAction = string.Empty;
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextPiIsReadyGotoPartnerApp));
                ConcurrentActionMutex.Release();
            }
        }
        
        /// <summary>
        /// Runs without the semaphore and without the overlay check. It answers with the current
        /// CoreInfo; when that is null, it throws MissingCoreInformation, which HandleCoreException
        /// answers with code 4. The status text is reset in finally, even when the service check
        /// returns early.
        /// </summary>
        public async Task GetCoreInformation(object passOnPartnerBundle)
        {
            DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_GetCoreInformation");
            if (!await VerifyServiceRunning(passOnPartnerBundle))
            {
                return;
            }
            Logger.Info(DEBUG_TAG, "Getting CoreInformation");
            try
            {
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextIntentStatusGetCoreInformation));
                CoreInformation coreInformation = DalviDexSharedUI.AbstractDalviDexSharedUI.Core.CoreInfo;
                if (coreInformation == null)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.MissingCoreInformation);
                }

                await dalsaTraIntegrationTransport.SendCoreInformationResponse(passOnPartnerBundle, PartnerPackageName, coreInformation);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed getting CoreInformation: {ex}", ex);
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_GET_CORE_INFORMATION", 10, passOnPartnerBundle);
            }
            finally
            {
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextPiIsReadyGotoPartnerApp));
            }
        }
        
        [Obsolete("RenritoManager upgrade is no more")]
        public async Task UpdateApp(string token, object passOnPartnerBundle)
        {
            try
            {
                await ConcurrentActionMutex.WaitAsync();
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_UpdateApp");
                if (!await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }

                // Once the service check passes, the request is always answered as cancelled; no
                // update work takes place.
                dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_UPDATE", DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_CANCELLED, passOnPartnerBundle, "Update cancelled by system", PartnerPackageName);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed to update app: {ex}", ex);
                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_UPDATE", 10, passOnPartnerBundle);
            }
            finally
            {
                ConcurrentActionMutex.Release();
            }
        }
        
        /// <summary>
        /// Opens a search page backed by a LockSearchViewModel that uses the current app token. It
        /// blocks for up to 10 minutes until SearchCompleted sends the found clients' external ids,
        /// or PageFailed reports the error. A timeout or other exception is answered from the catch
        /// block with code 10, unless HandleCoreException maps it to another code.
        /// </summary>
        public async Task SearchDevice(string token, object passOnPartnerBundle)
        {
            AutoResetEvent waitForSearch;
            try
            {
                await ConcurrentActionMutex.WaitAsync();

                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextIntentStatusSearchDevice));
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_SearchDevice");
                if (!VerifyOverlayPermissions("se.renrito.broadcast.partner.BT_SEARCH", passOnPartnerBundle) || !await VerifyServiceRunning(passOnPartnerBundle))
                {
                    return;
                }

                waitForSearch = new AutoResetEvent(false);
                Logger.Info(DEBUG_TAG, "SearchDevice");

                SharedAppUI.SetAppToken(token);

                PIUI.Current.FlyoutPage.IsPresented = false;
                await LoadAndFocus();

                INavigationService navigationService = PIUI.Current.NavigationService;
                LockSearchViewModel viewModel = new LockSearchViewModel(navigationService, 
                    DalviDexSharedUI.AbstractDalviDexSharedUI.Core, 
                    await SharedAppUI.AppToken());
                
                await viewModel.Init();
                // Ids are collected in the order the view model reports the clients, and an empty
                // result sends an empty list. The main page is restored before the ids are sent,
                // and the event is set last.
                viewModel.SearchCompleted += async (sender, e) =>
                {
                    List<string> externalClientIds = new List<string>();
                    foreach (Client client in e)
                    {
                        externalClientIds.Add(client.ExternalId);
                    }
                    await MoveBack();
                    await dalsaTraIntegrationTransport.SendSearchDeviceResponse(passOnPartnerBundle, PartnerPackageName, externalClientIds);
                    waitForSearch.Set();
                };
                
                SearchDevicePage searchDevicePage = new SearchDevicePage(viewModel);
                await searchDevicePage.InitializePage();

                // Any page failure is answered on the BT_SEARCH response action with fallback code
                // 10, and then the wait below is released.
                searchDevicePage.PageFailed += async (sender, exception) =>
                {
                    await MoveBack();

                    HandleCoreException(exception, "se.renrito.broadcast.partner.RSP_BT_SEARCH", 10, passOnPartnerBundle);
                    waitForSearch.Set();
                };

                await SharedAppUI.WaitUntilAppIsAwake();

                await SharedAppUI.Current.NavigationService.ShowProgress("Loading...", false, true);
                await searchDevicePage.InitializePage();
                await SharedAppUI.Current.NavigationService.HideProgress();
                await SharedAppUI.Current.NavigationService.PushAsync(searchDevicePage);

                // Max timeout of 10 minutes
                bool gotSearchResult = await Task.Run(() => waitForSearch.WaitOne(TimeSpan.FromMinutes(10)));
                if (!gotSearchResult)
                {
                    {
                        throw new TimeoutException("Search device timed out!");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Error while searching for device. Ex: {ex}", ex);
                await MoveBack();

                HandleCoreException(ex, "se.renrito.broadcast.partner.RSP_BT_SEARCH", 10, passOnPartnerBundle);
            }
            finally
            {
                DalviDexSharedUI.AbstractDalviDexSharedUI.Core.SetStatus(this, new CoreStatusUpdateEventArgs(SharedResource.TextPiIsReadyGotoPartnerApp));
                ConcurrentActionMutex.Release();
            }
        }
        
        /// <summary>
        /// Runs no semaphore, permission or service check. It always brings the app forward and
        /// answers OK.
        /// </summary>
        public void Focus(object passOnPartnerBundle)
        {
            DalviDexSharedUI.AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("BroadcastDalsaTra_Focus");
            Logger.Info(DEBUG_TAG, "Switching focus to PI.");
            dalsaTraIntegrationTransport.Focus();
            dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_FOCUS", DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK, passOnPartnerBundle, string.Empty, PartnerPackageName);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up the matching response action for the request action in INTENT_DICTIONARY.
        /// Without the overlay permission, it answers code 75 on that response action, or only logs
        /// a warning when no mapping exists. In both cases it returns false so the caller stops.
        /// </summary>
        private bool VerifyOverlayPermissions(string action, object passOnPartnerBundle)
        {
            if (!DependencyService.Get<INativeImplementations>().IsOverlayPermissionGranted())
            {

                if (DalsaTraIntegrationIntentContract.INTENT_DICTIONARY.TryGetValue(action, out string responseAction))
                {
                    dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseAction, 75, passOnPartnerBundle, string.Empty, PartnerPackageName);
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, "App is missing required SYSTEM_ALERT_WINDOW permission. Unable to continue. Unable to send response due to no response present in dictionary.");
                }
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// If the service is flagged bound, this returns true without reading storage. Otherwise it
        /// reads the package name saved by StartIntegrationService. A blank name is answered on the
        /// service-not-running action with code 255 and returns false. Otherwise it restores
        /// PartnerPackageName, marks the service bound and starts it before returning true.
        /// </summary>
        private async Task<bool> VerifyServiceRunning(object passOnPartnerBundle)
        {
            if (!IsServiceBound)
            {
                string partnerPackageName = await SharedEssentials.GetSecureStorage.GetAsync("PartnerPackageName");
                if (string.IsNullOrWhiteSpace(partnerPackageName))
                {
                    Logger.Info(DEBUG_TAG, "We do not have a partner packagename, and service was not running. Sending response!");
                    dalsaTraIntegrationTransport.SendGenericRegistrationResponse("se.renrito.broadcast.partner.RSP_SERVICE_NOT_RUNNING", 255, passOnPartnerBundle, string.Empty, string.Empty);
                    return false;
                }

                Logger.Info(DEBUG_TAG, "We had a packagename, but the service was not runnit. Auto-starting!");

                PartnerPackageName = partnerPackageName;
                IsServiceBound = true;
                await dalsaTraIntegrationTransport.StartIntegrationService();
            }

            return true;
        }
        
        /// <summary>
        /// Its signature matches CoreStatusUpdate. Only the message text is passed on, to the
        /// transport's status notification.
        /// </summary>
        private void RenritoAPI_CoreStatusUpdate(string message, bool showCancel, int progress)
        {
            Logger.Info(DEBUG_TAG, $"New CoreStaut: {message}");
            dalsaTraIntegrationTransport.UpdateTransportStatusNotification(message);
        }

        /// <summary>
        /// When PIUI.AllowUICleanUp is true, it sets a freshly initialized MainPage as the
        /// navigation root and then asks the transport to move back. When it is false, only a log
        /// line is written. The handlers call this before answering and in their catch blocks.
        /// </summary>
        private async Task MoveBack()
        {
            if (PIUI.AllowUICleanUp)
            {
                MainPage mainPage = new MainPage();
                await mainPage.InitializePage();
                await SharedAppUI.Current.NavigationService.SetRootPage(mainPage);
                dalsaTraIntegrationTransport.MoveBack();
            }
            else
            {
                Logger.Info(DEBUG_TAG, "We tried to move back, but was not AllowUICleanup was false");
            }
        }

        /// <summary>
        /// The loading page is pushed before focusing, so the app comes forward onto it. The
        /// handlers then push their own page or popup on top.
        /// </summary>
        private async Task LoadAndFocus()
        {
            await SharedAppUI.Current.NavigationService.PushAsync(new PILoadingPage());
            dalsaTraIntegrationTransport.Focus();
        }
        
        /// <summary>
        /// Maps each partner operation type to the device restriction the client page uses. Default
        /// and any value without its own case map to ShowEverything.
        /// </summary>
        private DeviceControlRestrictions OperationTypeToDeviceControlRestriction(DalsaTraIntegrationIntentContract.OperationType operationType)
        {
            switch (operationType)
            {
                case DalsaTraIntegrationIntentContract.OperationType.Location:
                    return DeviceControlRestrictions.OnlyLocations;
                case DalsaTraIntegrationIntentContract.OperationType.MedicineCabinet:
                    return DeviceControlRestrictions.OnlyMedicalCabinets;
                case DalsaTraIntegrationIntentContract.OperationType.VisitEnded:
                    return DeviceControlRestrictions.OnlyForEndVisit;
                case DalsaTraIntegrationIntentContract.OperationType.VisitStarted:
                    return DeviceControlRestrictions.OnlyForStartVisit;
                case DalsaTraIntegrationIntentContract.OperationType.Default:
                default:
                    return DeviceControlRestrictions.ShowEverything;
            }
        }

        /// <summary>
        /// The responseCode argument is a fallback only. A SharedCoreException with NoProfile gets
        /// the contract's not-logged-in code. MissingCoreInformation, LicenseDenied and
        /// ServerActionFailed get 4 with "Invalid Token Id". An AssistedLivingException with
        /// NoClientFound gets 5. Every other case, including any exception of another type, sends
        /// the fallback code with a prefixed message. Example: Login's LicenseExpired error lands
        /// on the default branch and sends 12.
        /// </summary>
        private void HandleCoreException(Exception exception, string responseIntent, int responseCode, object partnerBundle)
        {
            if (exception is SharedCoreException sharedCoreException)
            {
                switch (sharedCoreException.GetEnumErrorCode())
                {
                    case SharedCoreErrorCode.NoProfile:
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseIntent, DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_USER_NOT_LOGGED_IN, partnerBundle, "No user logged in", PartnerPackageName);
                        break;
                    case SharedCoreErrorCode.ChallengeGeneratedFailed:
                    case SharedCoreErrorCode.ChallengeTimedOut:
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseIntent, responseCode, partnerBundle, sharedCoreException.Message, PartnerPackageName);
                        break;
                    case SharedCoreErrorCode.MissingCoreInformation:
                    case SharedCoreErrorCode.LicenseDenied:
                    case SharedCoreErrorCode.ServerActionFailed:
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseIntent, 4, partnerBundle,
                        
                            "Invalid Token Id", PartnerPackageName);
                        break;
                    default:
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseIntent, responseCode, partnerBundle, $"Unhandled Error -> {sharedCoreException.Message}", PartnerPackageName);
                        break;
                }
            }
            else if (exception is AssistedLivingException assistedLivingException)
            {
                switch (assistedLivingException.GetEnumErrorCode())
                {
                    case AssistedLivingErrorCode.NoClientFound:
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseIntent, 5, partnerBundle, assistedLivingException.Message, PartnerPackageName);
                        break;
                    default:
                        dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseIntent, responseCode, partnerBundle, $"Unhandled Error -> {assistedLivingException.Message}", PartnerPackageName);
                        break;
                }
            }
            else
            {
                dalsaTraIntegrationTransport.SendGenericRegistrationResponse(responseIntent, responseCode, partnerBundle, $"PI Error -> {exception.Message}", PartnerPackageName);
            }
        }
        #endregion
    }
}
