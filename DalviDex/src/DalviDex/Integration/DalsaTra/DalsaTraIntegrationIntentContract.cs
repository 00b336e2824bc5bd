/*
 * Defines the string contract shared with a partner app over broadcast intents: request action
 * names, matching response action names, extra keys and numeric result codes. A handler can look
 * up a request action in INTENT_DICTIONARY to find the response action to send back, set the
 * result under the code and message keys, and read the device operation type as an OperationType.
 * The second block of constants gives shorter aliases that resolve to the same strings, so either
 * name can be used on either side.
 */
using System.Collections.Generic;

namespace DalviDex.Integration.DalsaTra
{
    public class DalsaTraIntegrationIntentContract
    {
        private const string INTENT_BASE = "se.renrito.broadcast.partner";

        /// <summary>
        /// Each request action is the base prefix plus a verb, and its response inserts RSP_ after
        /// the prefix, so ".LOGIN" is answered by ".RSP_LOGIN" and ".BT_OP" by ".RSP_BT_OP".
        /// Android matches actions as exact strings, so these values must agree with the partner
        /// character for character.
        /// </summary>
        public const string INTENT_REQUEST_START_SERVICE = "se.renrito.broadcast.partner.START_SERVICE";
        public const string INTENT_REQUEST_STOP_SERVICE = "se.renrito.broadcast.partner.STOP_SERVICE";
        public const string INTENT_REQUEST_REGISTER = "se.renrito.broadcast.partner.REGISTER";
        public const string INTENT_REQUEST_LOGIN = "se.renrito.broadcast.partner.LOGIN";
        public const string INTENT_REQUEST_CHK_UPDATE = "se.renrito.broadcast.partner.CHK_UPDATE";
        public const string INTENT_REQUEST_CHANGE_BATTERY = "se.renrito.broadcast.partner.CHANGE_BATTERY";
        public const string INTENT_REQUEST_CHK_LOCK = "se.renrito.broadcast.partner.CHK_LOCK";
        public const string INTENT_REQUEST_GET_CUSTOMERS = "se.renrito.broadcast.partner.GET_CUSTOMERS";
        public const string INTENT_REQUEST_GET_CORE_INFORMATION = "se.renrito.broadcast.partner.GET_CORE_INFORMATION";
        public const string INTENT_REQUEST_OPERATE_DEVICE = "se.renrito.broadcast.partner.BT_OP";
        public const string INTENT_REQUEST_UPDATE_APP = "se.renrito.broadcast.partner.UPDATE";
        public const string INTENT_REQUEST_SEARCH_DEVICE = "se.renrito.broadcast.partner.BT_SEARCH";
        public const string INTENT_REQUEST_FOCUS = "se.renrito.broadcast.partner.FOCUS";

        public const string INTENT_RESPONSE_START_SERVICE = "se.renrito.broadcast.partner.RSP_START_SERVICE";
        public const string INTENT_RESPONSE_STOP_SERVICE = "se.renrito.broadcast.partner.RSP_STOP_SERVICE";
        /// <summary>
        /// Has no request counterpart and no entry in INTENT_DICTIONARY, so a lookup by request
        /// action never yields it and any code that sends it must name it directly.
        /// </summary>
        public const string INTENT_RESPONSE_SERVICE_NOT_RUNNING = "se.renrito.broadcast.partner.RSP_SERVICE_NOT_RUNNING";
        public const string INTENT_RESPONSE_REGISTER = "se.renrito.broadcast.partner.RSP_REGISTER";
        public const string INTENT_RESPONSE_LOGIN = "se.renrito.broadcast.partner.RSP_LOGIN";
        public const string INTENT_RESPONSE_CHK_UPDATE = "se.renrito.broadcast.partner.RSP_CHK_UPDATE";
        public const string INTENT_RESPONSE_CHANGE_BATTERY = "se.renrito.broadcast.partner.RSP_CHANGE_BATTERY";
        public const string INTENT_RESPONSE_CHK_LOCK = "se.renrito.broadcast.partner.RSP_CHK_LOCK";
        public const string INTENT_RESPONSE_GET_CUSTOMERS = "se.renrito.broadcast.partner.RSP_GET_CUSTOMERS";
        public const string INTENT_RESPONSE_GET_CORE_INFORMATION = "se.renrito.broadcast.partner.RSP_GET_CORE_INFORMATION";
        public const string INTENT_RESPONSE_FOCUS = "se.renrito.broadcast.partner.RSP_FOCUS";
        public const string INTENT_RESPONSE_OPERATE_DEVICE = "se.renrito.broadcast.partner.RSP_BT_OP";
        public const string INTENT_RESPONSE_SEARCH_DEVICE = "se.renrito.broadcast.partner.RSP_BT_SEARCH";
        public const string INTENT_RESPONSE_UPDATE_APP = "se.renrito.broadcast.partner.RSP_UPDATE";

        /// <summary>
        /// Key strings do not always follow the constant names: INTENT_EXTRAS_CUSTOMER_ID and its
        /// ExternalId alias are both "strExternalId", and INTENT_EXTRAS_MESSAGE is "strResult".
        /// Changing a key string means extras written under the old key are no longer found.
        /// </summary>
        public const string INTENT_EXTRAS_LICENSE_KEY = "strLicenseKey";
        public const string INTENT_EXTRAS_PARTNER_DEVICE_ID = "strPartnerDeviceID";
        public const string INTENT_EXTRAS_PARTNER_PACKAGE_NAME = "strPartnerPackageName";
        public const string INTENT_EXTRAS_PHONE_NAME = "strPhoneName";
        public const string INTENT_EXTRAS_PHONE_NUMBER = "strPhoneNumber";
        public const string INTENT_EXTRAS_CUSTOMER_ID = "strExternalId";
        public const string INTENT_EXTRAS_UPDATE_URL = "strUpdateUrl";

        public const string INTENT_EXTRAS_TOKEN_ID = "strTokenId";
        public const string INTENT_EXTRAS_USERNAME = "strUserName";
        public const string INTENT_EXTRAS_PASSWORD = "strPassWord";


        /// <summary>
        /// SSNR, NUMBER_OF_ITEMS and UPDATE_URL have no alias in the lower block, so code that uses
        /// the aliases must fall back to these names for those three keys.
        /// </summary>
        public const string INTENT_EXTRAS_SSNR = "strSSNR";
        public const string INTENT_EXTRAS_DEVICE_ADDRESS = "strDeviceAddr";
        public const string INTENT_EXTRAS_BT_OP_TYPE = "intBtOpType";

        public const string INTENT_EXTRAS_NUMBER_OF_ITEMS = "intNumberOfItems";

        /// <summary>
        /// INTENT_EXTRAS_CODE is the key whose value is one of the INTENT_EXTRAS_CODE_* numbers
        /// below, and INTENT_EXTRAS_MESSAGE holds the text that goes with it.
        /// </summary>
        public const string INTENT_EXTRAS_MESSAGE = "strResult";
        public const string INTENT_EXTRAS_CODE = "intResult";

        public const string INTENT_EXTRAS_RESULT_DATA = "resultData";
        public const string INTENT_EXTRAS_RESULT_DATA_EXTRA = "resultDataExtra";

        public const string INTENT_EXTRAS_BNDL_PARTNER_PASS_ON = "bndlPartnerPassOn";

        public const string INTENT_EXTRAS_VERSION = "strVersion";

        /// <summary>
        /// Maps each of the 13 request actions to its response action. The collection initializer
        /// calls Add for every pair, so listing a request twice throws when the class is first
        /// initialized. A request action left out of the map has no response to look up:
        /// TryGetValue returns false and the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> INTENT_DICTIONARY = new Dictionary<string, string>
        {
            { INTENT_REQUEST_START_SERVICE, INTENT_RESPONSE_START_SERVICE },
            { INTENT_REQUEST_STOP_SERVICE, INTENT_RESPONSE_STOP_SERVICE },
            { INTENT_REQUEST_REGISTER, INTENT_RESPONSE_REGISTER },
            { INTENT_REQUEST_LOGIN, INTENT_RESPONSE_LOGIN },
            { INTENT_REQUEST_CHK_UPDATE, INTENT_RESPONSE_CHK_UPDATE },
            { INTENT_REQUEST_CHANGE_BATTERY, INTENT_RESPONSE_CHANGE_BATTERY },
            { INTENT_REQUEST_CHK_LOCK, INTENT_RESPONSE_CHK_LOCK },
            { INTENT_REQUEST_GET_CUSTOMERS, INTENT_RESPONSE_GET_CUSTOMERS },
            { INTENT_REQUEST_GET_CORE_INFORMATION, INTENT_RESPONSE_GET_CORE_INFORMATION },
            { INTENT_REQUEST_OPERATE_DEVICE, INTENT_RESPONSE_OPERATE_DEVICE },
            { INTENT_REQUEST_UPDATE_APP, INTENT_RESPONSE_UPDATE_APP },
            { INTENT_REQUEST_SEARCH_DEVICE, INTENT_RESPONSE_SEARCH_DEVICE },
            { INTENT_REQUEST_FOCUS, INTENT_RESPONSE_FOCUS },
        };

        /// <summary>
        /// Codes 0 to 13 are consecutive, and 75 and 255 stand apart, so a new code must avoid both
        /// as well as the 0–13 range. The partner sees only the number, so existing values must not
        /// be renumbered.
        /// </summary>
        public const int INTENT_EXTRAS_CODE_OK = 0;
        public const int INTENT_EXTRAS_CODE_LOGIN_FAILED = 1;
        public const int INTENT_EXTRAS_CODE_REGISTERATION_FAILED = 2;
        public const int INTENT_EXTRAS_CODE_ERROR_PRODUCING_NEW_TOKEN = 3;
        public const int INTENT_EXTRAS_CODE_INVALID_TOKEN = 4;
        public const int INTENT_EXTRAS_CODE_INVALID_PARAMETERS = 5;
        public const int INTENT_EXTRAS_CODE_BT_SUCCESS = 6;
        public const int INTENT_EXTRAS_CODE_BT_FAILED = 7;
        public const int INTENT_EXTRAS_CODE_BT_TURNED_OFF = 8;
        public const int INTENT_EXTRAS_CODE_INVALID_EXTERNAL_ID = 9;
        public const int INTENT_EXTRAS_CODE_CANCELLED = 10;
        public const int INTENT_EXTRAS_CODE_USER_NOT_LOGGED_IN = 11;
        public const int INTENT_EXTRAS_CODE_LOGIN_FAILED_OBSOLETEVERSION = 12;
        public const int INTENT_EXTRAS_CODE_LOGIN_OK_WARNING_DEPRECATEDVERSION = 13;
        public const int INTENT_EXTRAS_CODE_PI_NEEDS_MORE_PERMISSIONS = 75;
        public const int INTENT_EXTRAS_CODE_UNKNOWN = 255;

        /// <summary>
        /// Members have explicit values, so reordering or inserting members does not change the
        /// integer each one converts to. Casting an int outside 0–5 to this enum still succeeds in
        /// C# and yields an unnamed value.
        /// </summary>
        public enum OperationType
        {
            Default = 0,
            VisitStarted = 1,
            VisitEnded = 2,
            Location = 3,
            MedicineCabinet = 4,
            // The value the broadcast receiver takes when the partner's number is none of the above.
            CreatePalett = 5,
        }

        // The names the Android broadcast receiver and reply intent use for the actions and extras.
        public const string START_SERVICE = INTENT_REQUEST_START_SERVICE;
        /// <summary>
        /// No response action has an alias, so replies have to use the INTENT_RESPONSE_ names or
        /// INTENT_DICTIONARY.
        /// </summary>
        public const string STOP_SERVICE = INTENT_REQUEST_STOP_SERVICE;
        public const string FOCUS = INTENT_REQUEST_FOCUS;
        public const string REGISTER = INTENT_REQUEST_REGISTER;
        public const string LOGIN = INTENT_REQUEST_LOGIN;
        public const string CHECK_UPDATE = INTENT_REQUEST_CHK_UPDATE;
        public const string CHANGE_BATTERY = INTENT_REQUEST_CHANGE_BATTERY;
        public const string CHECK_LOCK = INTENT_REQUEST_CHK_LOCK;
        public const string GET_CUSTOMERS = INTENT_REQUEST_GET_CUSTOMERS;
        public const string GET_CORE_INFORMATION = INTENT_REQUEST_GET_CORE_INFORMATION;
        public const string BT_OPERATION = INTENT_REQUEST_OPERATE_DEVICE;
        public const string BT_SEARCH = INTENT_REQUEST_SEARCH_DEVICE;
        public const string UPDATE = INTENT_REQUEST_UPDATE_APP;
        /// <summary>
        /// Because each alias is const, its string value is compiled into the code that uses it.
        /// Changing an INTENT_EXTRAS_ key therefore also requires rebuilding any other assembly
        /// that references the key or its alias.
        /// </summary>
        public const string BundlePartnerPassOn = INTENT_EXTRAS_BNDL_PARTNER_PASS_ON;
        public const string PartnerPackageName = INTENT_EXTRAS_PARTNER_PACKAGE_NAME;
        public const string LicenseKey = INTENT_EXTRAS_LICENSE_KEY;
        public const string PartnerDeviceId = INTENT_EXTRAS_PARTNER_DEVICE_ID;
        public const string PhoneName = INTENT_EXTRAS_PHONE_NAME;
        public const string PhoneNumber = INTENT_EXTRAS_PHONE_NUMBER;
        public const string TokenId = INTENT_EXTRAS_TOKEN_ID;
        public const string UserName = INTENT_EXTRAS_USERNAME;
        public const string Password = INTENT_EXTRAS_PASSWORD;
        public const string ExternalId = INTENT_EXTRAS_CUSTOMER_ID;
        public const string BtOpType = INTENT_EXTRAS_BT_OP_TYPE;
        public const string Version = INTENT_EXTRAS_VERSION;
        public const string ResultCode = INTENT_EXTRAS_CODE;
        public const string Result = INTENT_EXTRAS_MESSAGE;
        public const string ResultData = INTENT_EXTRAS_RESULT_DATA;
        public const string ResultDataExtra = INTENT_EXTRAS_RESULT_DATA_EXTRA;
        public const string DeviceAddress = INTENT_EXTRAS_DEVICE_ADDRESS;
    }
}
