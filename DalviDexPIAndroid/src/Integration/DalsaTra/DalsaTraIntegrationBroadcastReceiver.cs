/*
 * Exposes an exported entry point through which partner apps drive the DalsaTra integration by
 * broadcast. Each intent is handled only after IntegrationHelper reports that the main activity
 * exists, because every action is forwarded to the static MainActivity.DalsaTraIntegrationApi. The
 * action selects one API call, and string extras are read with empty-string fallbacks. The partner
 * pass-on bundle is read once and forwarded to each call, so a reply can carry it back to the
 * partner. Failures during dispatch are caught and logged.
 */
using System;
using Android.App;
using Android.Content;
using SharedCore.Helpers;
using SharedCore.Logging;
using DalviDex.Integration.DalsaTra;
using DalviDexPIAndroid.Integration.Helper;
using Exception = System.Exception;

namespace DalviDexPIAndroid.Integration.DalsaTra
{
    /// <summary>
    /// The fixed Name gives the receiver a stable Java class name that partner apps can target, in
    /// place of the generated one Xamarin would otherwise assign. Exported lets other apps send
    /// these actions. Priority 990 places this receiver ahead of lower-priority receivers when an
    /// action arrives as an ordered broadcast.
    /// </summary>
    [BroadcastReceiver(Name = "se.renrito.phone.RenritoApplication.DalsaTraIntegrationBroadcastReceiver", Enabled = true, Exported = true)]
    [IntentFilter(new[]
    {
        "se.renrito.broadcast.partner.START_SERVICE",
        "se.renrito.broadcast.partner.STOP_SERVICE",
        "se.renrito.broadcast.partner.REGISTER",
        "se.renrito.broadcast.partner.LOGIN",
        "se.renrito.broadcast.partner.CHK_UPDATE",
        "se.renrito.broadcast.partner.CHANGE_BATTERY",
        "se.renrito.broadcast.partner.CHK_LOCK",
        "se.renrito.broadcast.partner.GET_CUSTOMERS",
        "se.renrito.broadcast.partner.BT_OP",
        "se.renrito.broadcast.partner.BT_SEARCH",
        "se.renrito.broadcast.partner.UPDATE",
        "se.renrito.broadcast.partner.GET_CORE_INFORMATION",
        "se.renrito.broadcast.partner.FOCUS"
    }, Priority = 990)]
    public class DalsaTraIntegrationBroadcastReceiver : BroadcastReceiver
    {
        private const string DEBUG_TAG = "DalsaTraIntegrationBroadcastReceiver";

        public DalsaTraIntegrationBroadcastReceiver()
        {
            Logger.Info(DEBUG_TAG, "Created");
        }

        public override async void OnReceive(Context context, Intent intent)
        {
            // Waits asynchronously until IntegrationHelper signals that the main activity was
            // created, since every case below dereferences MainActivity.DalsaTraIntegrationApi.
            await IntegrationHelper.WaitForMainActivityCreation();

            Logger.Info(DEBUG_TAG, $"OnReceive : {intent}");

            // A missing ReceiverForeground flag only produces a warning; the intent is still
            // processed.
            if (!intent.Flags.HasFlag(ActivityFlags.ReceiverForeground))
            {
                Logger.Warn(DEBUG_TAG, "Intent is missing ReceiverForeground flag!");
            }

            try
            {
                // This bundle is read once and passed to each API call. It is null when the sender
                // attached no bundle under that key.
                var bndlPartnerPassOn = intent.GetBundleExtra(DalsaTraIntegrationIntentContract.BundlePartnerPassOn);

                // The case labels are DalsaTraIntegrationIntentContract constants. An action that
                // matches none of them does no work and is still logged as finished.
                switch (intent.Action)
                {
                    case DalsaTraIntegrationIntentContract.START_SERVICE:
                        {
                            var strPartnerPackageName = intent.GetStringExtra(DalsaTraIntegrationIntentContract.PartnerPackageName) ?? string.Empty;
                            await MainActivity.DalsaTraIntegrationApi.StartIntegrationService(strPartnerPackageName, bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.STOP_SERVICE:
                        {
                            // This reads the same BundlePartnerPassOn extra a second time, so it
                            // receives the same bundle as bndlPartnerPassOn.
                            await MainActivity.DalsaTraIntegrationApi.StopIntegrationService(intent.GetBundleExtra(DalsaTraIntegrationIntentContract.BundlePartnerPassOn));
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.FOCUS:
                        {
                            // Focus is called without await, so the receiver moves on to the
                            // finished log without waiting for it.
                            MainActivity.DalsaTraIntegrationApi.Focus(bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.REGISTER:
                        {
                            // Each REGISTER extra defaults to an empty string when absent, so
                            // Register always receives non-null strings. Note that the partner
                            // device id is passed last, after the pass-on bundle.
                            var strLicenseKey = intent.GetStringExtra(DalsaTraIntegrationIntentContract.LicenseKey) ?? string.Empty;
                            var strPartnerDeviceId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.PartnerDeviceId) ?? string.Empty;
                            var strPhoneName = intent.GetStringExtra(DalsaTraIntegrationIntentContract.PhoneName) ?? string.Empty;
                            var strPhoneNumber = intent.GetStringExtra(DalsaTraIntegrationIntentContract.PhoneNumber) ?? string.Empty;
                            await MainActivity.DalsaTraIntegrationApi.Register(
                                strLicenseKey,
                                strPhoneName,
                                strPhoneNumber,
                                bndlPartnerPassOn,
                                strPartnerDeviceId);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.LOGIN:
                        {
                            // The token, user name and password likewise fall back to empty
                            // strings.
                            var strTokenId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.TokenId) ?? string.Empty;
                            var strUserName = intent.GetStringExtra(DalsaTraIntegrationIntentContract.UserName) ?? string.Empty;
                            var strPassWord = intent.GetStringExtra(DalsaTraIntegrationIntentContract.Password) ?? string.Empty;
                            await MainActivity.DalsaTraIntegrationApi.Login(strTokenId, strUserName, strPassWord, bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.CHECK_UPDATE:
                        {
                            await MainActivity.DalsaTraIntegrationApi.CheckUpdate(bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.CHANGE_BATTERY:
                        {
                            var strTokenId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.TokenId) ?? string.Empty;
                            var strExternalId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.ExternalId) ?? string.Empty;
                            await MainActivity.DalsaTraIntegrationApi.ChangeBattery(strTokenId, strExternalId, bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.CHECK_LOCK:
                        {
                            var strTokenId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.TokenId) ?? string.Empty;
                            // ExternalId is read here as a string array, while CHANGE_BATTERY
                            // reads the same key as a single string. A missing array becomes an
                            // empty one rather than null.
                            var strExternalId = intent.GetStringArrayExtra(DalsaTraIntegrationIntentContract.ExternalId) ?? new string[] { };
                            await MainActivity.DalsaTraIntegrationApi.CheckLocks(strTokenId, strExternalId, bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.GET_CUSTOMERS:
                        {
                            var strTokenId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.TokenId) ?? string.Empty;
                            await MainActivity.DalsaTraIntegrationApi.GetCustomers(strTokenId, bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.GET_CORE_INFORMATION:
                        {
                            await MainActivity.DalsaTraIntegrationApi.GetCoreInformation(bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.BT_OPERATION:
                        {
                            var strTokenId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.TokenId) ?? string.Empty;
                            // A missing BtOpType extra yields 0. The int is then turned into its
                            // decimal string, so 0 becomes "0" and 5 becomes "5".
                            // EnumUtils.ParseEnum maps that string, with CreatePalett passed as
                            // the second argument.
                            var opTypeInt = intent.GetIntExtra(DalsaTraIntegrationIntentContract.BtOpType, 0);

                            var opType = EnumUtils.ParseEnum(opTypeInt.ToString(), DalsaTraIntegrationIntentContract.OperationType.CreatePalett);
                            // Unlike the other string extras, ExternalId has no fallback here, so
                            // it reaches OperateDevice as null when absent.
                            var strExternalId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.ExternalId);
                            await MainActivity.DalsaTraIntegrationApi.OperateDevice(strTokenId, bndlPartnerPassOn, strExternalId, opType);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.BT_SEARCH:
                        {
                            var strTokenId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.TokenId) ?? string.Empty;
                            await MainActivity.DalsaTraIntegrationApi.SearchDevice(strTokenId, bndlPartnerPassOn);
                            break;
                        }

                    case DalsaTraIntegrationIntentContract.UPDATE:
                        {
                            var strTokenId = intent.GetStringExtra(DalsaTraIntegrationIntentContract.TokenId) ?? string.Empty;
                            await MainActivity.DalsaTraIntegrationApi.UpdateApp(strTokenId, bndlPartnerPassOn);
                            break;
                        }
                }

                // This line is reached both for handled actions, after the awaited call completes,
                // and for unmatched ones.
                Logger.Info(DEBUG_TAG, $"Intent: {intent} finished processing");
            }
            catch (Exception exc)
            {
                // Exceptions from any API call are caught here, so they are logged instead of
                // escaping the async void method.
                Logger.Error(DEBUG_TAG, $"Failed to Process Intent: {exc}", new Exception());
            }
        }
    }
}
