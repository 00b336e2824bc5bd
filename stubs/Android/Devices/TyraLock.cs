// Stand-in for a Tyra lock (a door lock spoken to over Bluetooth with the Tyra lock protocol of DalviDex.AssistedLiving.DigitalKey's
// TyraLockProtocol and TyraLockCommunicator): it answers the phone's packets from its own state as
// the lock would, and reports what it did (Operations, Operated, IsLocked and the other state).
//
// Packets, both ways: command (1) | length of the whole packet, LE16 | challenge (3) | payload |
// CRC16, LE, over all bytes before it (CRC-16/CCITT-FALSE: polynomial 0x1021, start 0xFFFF, the
// CRC of DalviDex.AssistedLiving.DigitalKey's ByteHelper.CalculateCRC16). The lock puts a new random challenge in each packet it
// sends; the phone's next packet must carry that challenge XOR {09, 05, 08} (any challenge on the
// first packet of a connection), else the answer is CMD_ERROR_WRONG_CR (36); a bad CRC is answered
// with CMD_ERROR_INVALID_CRC (9). An answer carries the command, then a status byte
// (TyraLockProtocolErrorCode, 0 = OK), then its data. The result of a lock/unlock is sent later as
// the upstream packet 0xA0 (status 0, data [0] done or [4] engine failed). During a B3FOTA sync the
// lock asks for data with upstream requests (no status byte): 0xF2 [sync id LE32, offset LE32]
// and, when all has come, 0xF3 [result, message LE16, 0, 0]; the phone answers them as 0x72/0x73
// with a status byte first (a non-zero status ends the sync).
//
// Before login: 0x02 blocklist version (LE32), 0x03 create blocklist (refused with
// CMD_ERROR_BLOCKLIST_TOO_OLD (35) when older than the lock's), 0x01 login [user LE32, phone LE32,
// UTC time LE32, number of accesses the phone holds]: refused with CMD_ERROR_BLOCKED_PHONE /
// _USER / _PHONE_AND_USER (26-28) when the blocklist names them, with CMD_ERROR_ACCESS_NOT_FOUND
// (14) when the lock has no access whose index is below that number, else answers [index] of one
// of those accesses, chosen at random. 0x10 authenticate [content] must then carry that access's
// content, else CMD_ERROR_LOGIN_ERROR (18) and the login is dropped. Every other command needs an
// authenticated login, else CMD_ERROR_LOGIN_ERROR; a command the lock does not know gets
// CMD_ERROR_INVALID_CMD (8), a payload of the wrong size CMD_ERROR_INVALID_VALUE (4).
//
// Data (devices.json, "Type": "TyraLock"; all values in it are plain made-up values):
//   Name (= SerialNumber, the BLE name the phone connects by), Address, ServiceUuids (the Tyra
//   service 0877ABA4-806F-4067-98D5-07419D2CF010), DeviceClass, Accesses [{Index, Content (base64)}]
//   (the same as the lock keys the care backend serves for the lock: its accesses are numbered from
//   0), FirmwareVersion and BootloaderVersion ("major.minor.revision"), Features (names of the
//   capability flags of the properties, see FeaturePositions), EcoModeMax, Battery (0-255 resting
//   value), Passivation (how far the value sags under load; each engine run lowers it by
//   DepassivationStep), BatteryValueBefore/After (255 = no engine run since the battery was put
//   in), TemperatureCelsius, BatteryResistance, MotorEffect, BlocklistVersion and Blocklist
//   (base64: version LE32, then entries [kind (1 = phone id, 2 = user id), id LE32]), Parameters
//   (base64 of the 26 parameter bytes, factory values when left out), IsLocked, MotorFailure,
//   MotorRunMilliseconds, the counters (UnlockCount, LockCount, StartCount, ...).
// devices.json places three locks, all locked, with no blocklist (version 0):
//   KE38000001 at 00:1A:7D:DA:71:01: firmware 9.41.2 (a KE380), bootloader 2.1.0, B3FOTA, battery
//     resistance and motor effect among its features, battery 230; accesses 0, 1, 2 whose contents
//     are the ASCII text "KE38000001-KEY-<index>" (base64 "S0UzODAwMDAwMS1LRVktMA==" for 0).
//   KE13000002 at 00:1A:7D:DA:71:02: firmware 13.5.0, bootloader 2.0.0, no B3FOTA, a passivated
//     battery (225 at rest, 45 less under the engine's load: 180, below the depassivation level
//     190, rising by 5 each run); accesses 0, 1 with contents
//     "KE13000002-KEY-<index>".
//   KE1004 at 00:A0:C9:14:10:04 (the lock of medicine cabinet 601): firmware 13.50.1, battery 230;
//     access 0 with the content "KE1004-KEY-0".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Stubs.Android.Devices
{
    /// <summary>
    /// What a Tyra lock did, in the order it did it.
    /// </summary>
    public enum TyraLockOperation
    {
        LoggedIn,
        LoginRefused,
        LoggedOut,
        Unlocked,
        Locked,
        EngineFailed,
        Arrived,
        Left,
        BlocklistUpdated,
        ParametersWritten,
        ReferenceDriven,
        FactoryReset,
        BootModeEntered,
        FirmwareFlashed,
        FirmwareTransferred,
        FirmwareApplied
    }

    public class TyraLockAccess
    {
        public int Index { get; set; }

        public byte[] Content { get; set; }
    }

    public class TyraLock : SimulatedDevice
    {
        public static readonly Guid ServiceUuid = new Guid("0877ABA4-806F-4067-98D5-07419D2CF010");
        public static readonly Guid CharacteristicUuid = new Guid("E4B264D7-4E56-424F-8B5C-D4089EA216EF");

        const int BLE_CHUNK_SIZE = 20;
        const int MAX_PACKET_LENGTH = 1024;
        const int PARAMETERS_LENGTH = 26;
        const int B3FOTA_REQUEST_INTERVAL_MILLISECONDS = 5;

        // Command codes (TyraLockProtocolCommand)
        const byte CMD_LOGIN = 0x01;
        const byte CMD_BLOCKLIST_TIMESTAMP = 0x02;
        const byte CMD_CREATE_BLOCKLIST = 0x03;
        const byte CMD_AUTHENTICATE = 0x10;
        const byte CMD_CONTROL_LOCK = 0x20;
        const byte CMD_SET_PARAMETERS = 0x21;
        const byte CMD_GET_PARAMETERS = 0x22;
        const byte CMD_BOOTLOAD = 0x24;
        const byte CMD_LOGOUT = 0x25;
        const byte CMD_REGISTRATION = 0x29;
        const byte CMD_GET_LOCK_DATA = 0x2A;
        const byte CMD_GET_COUNTERS = 0x2B;
        const byte CMD_GET_PROPERTIES = 0x2C;
        const byte CMD_BOOTLOAD_BLE = 0x33;
        const byte CMD_DO_REFERENCE = 0x40;
        const byte CMD_FACTORY_RESET = 0x44;
        const byte CMD_GET_BOOTLOADER_VERSION = 0x45;
        const byte CMD_B3FOTA_START_SYNC = 0x71;
        const byte CMD_B3FOTA_REQUEST_DATA = 0x72;
        const byte CMD_B3FOTA_TRANSFER_COMPLETE = 0x73;
        const byte CMD_B3FOTA_APPLY_FIRMWARE = 0x74;
        const byte CMD_B3FOTA_GET_STORAGE_SIZE = 0x75;
        const byte UPSTREAM = 0x80;

        // Status codes (TyraLockProtocolErrorCode)
        const byte OK = 0;
        const byte CMD_ERROR_NOT_SUPPORTED = 2;
        const byte CMD_ERROR_INVALID_VALUE = 4;
        const byte CMD_ERROR_INVALID_CMD = 8;
        const byte CMD_ERROR_INVALID_CRC = 9;
        const byte CMD_ERROR_NOT_COMPLETE = 10;
        const byte CMD_ERROR_NOT_FOUND = 11;
        const byte CMD_ERROR_ACCESS_NOT_FOUND = 14;
        const byte CMD_ERROR_LOGIN_ERROR = 18;
        const byte CMD_ERROR_BLOCKED_PHONE = 26;
        const byte CMD_ERROR_BLOCKED_USER = 27;
        const byte CMD_ERROR_BLOCKED_PHONE_AND_USER = 28;
        const byte CMD_ERROR_MOTOR_IS_RUNNING = 34;
        const byte CMD_ERROR_BLOCKLIST_TOO_OLD = 35;
        const byte CMD_ERROR_WRONG_CR = 36;
        const byte CMD_ERROR_FILE_TOO_LARGE = 37;

        // Result of the upstream 0xA0 after an engine run
        const byte ENGINE_DONE = 0;
        const byte ENGINE_FAILED = 4;

        // B3FOTA sync states (B3fotaSyncState) and transfer results (B3fotaTransferCompleteResult)
        public const int B3FOTA_NOT_STARTED = 0;
        public const int B3FOTA_TRANSFERING = 1;
        public const int B3FOTA_TRANSFER_COMPLETE = 2;
        public const int B3FOTA_ALREADY_APPLIED = 3;
        const byte B3FOTA_RESULT_OK = 0;
        const byte B3FOTA_RESULT_CRC_ERROR = 1;
        const byte B3FOTA_RESULT_FILE_ERROR = 3;

        const byte BLOCKED_PHONE = 1;
        const byte BLOCKED_USER = 2;

        /// <summary>
        /// Capability flags of the properties (DalviDex.AssistedLiving.DigitalKey's TyraPropertiesPositions) by the names the data
        /// file's Features use.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, int> FeaturePositions = new Dictionary<string, int>
        {
            { "AdjustableBleRange", 7 },
            { "MaxReleasePwm", 8 },
            { "ReverseBeforeLocking", 9 },
            { "Assa2500", 10 },
            { "PwmValue", 11 },
            { "B3fota", 12 },
            { "BatteryPassivation", 16 },
            { "EngineGearing", 17 },
            { "ParamControlBytes", 18 },
            { "BatteryResistance", 20 },
            { "MotorEffect", 21 }
        };

        static readonly Random random = new Random();

        readonly object sync = new object();
        readonly List<byte> received = new List<byte>();
        readonly List<byte[]> sentChallenges = new List<byte[]>();
        readonly List<byte> bootloaderLine = new List<byte>();
        readonly MemoryStream bootloaderImage = new MemoryStream();
        Task sending = Task.CompletedTask;
        int connection;
        bool connectionCounted;
        Guid link = CharacteristicUuid;
        TyraLockAccess challengedAccess;
        bool authenticated;
        bool motorRunning;
        bool b3fotaRequesting;
        byte[] b3fotaData = new byte[0];

        public TyraLock()
        {
            Characteristics[ServiceUuid] = new List<Guid> { CharacteristicUuid };
        }

        public string SerialNumber
        {
            get => Name;
            set => Name = value;
        }

        public List<TyraLockAccess> Accesses { get; set; } = new List<TyraLockAccess>();

        public string FirmwareVersion { get; set; } = "9.41.0";

        public string BootloaderVersion { get; set; } = "1.0.0";

        public List<string> Features { get; set; } = new List<string>();

        public int EcoModeMax { get; set; }

        public int Battery { get; set; } = 230;

        public int Passivation { get; set; }

        public int DepassivationStep { get; set; } = 5;

        public int BatteryValueBefore { get; set; } = 255;

        public int BatteryValueAfter { get; set; } = 255;

        public int TemperatureCelsius { get; set; } = 20;

        public int BatteryResistance { get; set; } = 120;

        public int MotorEffect { get; set; } = 1500;

        public uint BlocklistVersion { get; set; }

        public byte[] Blocklist { get; set; }

        public byte[] Parameters { get; set; }

        public bool IsLocked { get; set; } = true;

        /// <summary>
        /// When set, the engine does not move: a lock/unlock ends with the upstream result [4]
        /// and leaves IsLocked as it was, and a reference drive is answered CMD_ERROR_NOT_COMPLETE.
        /// </summary>
        public bool MotorFailure { get; set; }

        public int MotorRunMilliseconds { get; set; } = 300;

        public int UnlockCount { get; set; }

        public int LockCount { get; set; }

        public int StartCount { get; set; }

        public int BleConnectionCount { get; set; }

        public int BtConnectionCount { get; set; }

        public int BatteryMeasureCount { get; set; }

        /// <summary>
        /// UTC unix time of the last login, kept in the lock data as the backend time stamp.
        /// </summary>
        public uint LastLoginTime { get; set; }

        public int B3fotaMaxBufferSize { get; set; } = 64;

        public int B3fotaStorageSize { get; set; } = 0x40000;

        public int B3fotaSyncId { get; set; }

        public int B3fotaSize { get; set; }

        public int B3fotaOffset { get; set; }

        public int B3fotaState { get; set; } = B3FOTA_NOT_STARTED;

        [JsonIgnore]
        public bool InBootloader { get; private set; }

        /// <summary>
        /// The last firmware image written (the Intel HEX text the bootloader or B3FOTA received).
        /// Its version is the lock's FirmwareVersion from then on (StartFirmware).
        /// </summary>
        [JsonIgnore]
        public byte[] Firmware { get; private set; }

        [JsonIgnore]
        public List<TyraLockOperation> Operations { get; } = new List<TyraLockOperation>();

        public event Action<TyraLockOperation> Operated;

        public override void Connect()
        {
            base.Connect();

            lock (sync)
            {
                ResetConnection();
            }
        }

        public override void Disconnect()
        {
            base.Disconnect();

            lock (sync)
            {
                ResetConnection();
            }
        }

        public override void Write(Guid characteristic, byte[] data)
        {
            if (characteristic != Guid.Empty && characteristic != CharacteristicUuid)
            {
                return;
            }

            lock (sync)
            {
                link = characteristic;

                if (!connectionCounted)
                {
                    connectionCounted = true;

                    if (characteristic == Guid.Empty)
                    {
                        BtConnectionCount++;
                    }
                    else
                    {
                        BleConnectionCount++;
                    }
                }

                if (InBootloader)
                {
                    BootloaderReceived(data);
                    return;
                }

                received.AddRange(data);

                while (received.Count >= 3)
                {
                    var length = received[1] | (received[2] << 8);

                    if (length < 8 || length > MAX_PACKET_LENGTH)
                    {
                        received.Clear();
                        return;
                    }

                    if (received.Count < length)
                    {
                        return;
                    }

                    var packet = received.GetRange(0, length).ToArray();
                    received.RemoveRange(0, length);

                    PacketReceived(packet);
                }
            }
        }

        void ResetConnection()
        {
            connection++;
            connectionCounted = false;
            received.Clear();
            sentChallenges.Clear();
            bootloaderLine.Clear();
            challengedAccess = null;
            authenticated = false;
            b3fotaRequesting = false;
        }

        void PacketReceived(byte[] packet)
        {
            var command = packet[0];
            var length = packet.Length;

            if (CalculateCRC16(packet, length - 2) != (packet[length - 2] | (packet[length - 1] << 8)))
            {
                Answer(command, CMD_ERROR_INVALID_CRC);
                return;
            }

            // Any challenge opens a connection; after that it must answer one the lock sent.
            if (sentChallenges.Count > 0 && !sentChallenges.Any(c => (c[0] ^ 0x09) == packet[3] && (c[1] ^ 0x05) == packet[4] && (c[2] ^ 0x08) == packet[5]))
            {
                Answer(command, CMD_ERROR_WRONG_CR);
                return;
            }

            sentChallenges.Clear();

            var payload = new byte[length - 8];
            Array.Copy(packet, 6, payload, 0, payload.Length);

            switch (command)
            {
                case CMD_B3FOTA_REQUEST_DATA:
                    B3fotaDataReceived(payload);
                    return;

                case CMD_B3FOTA_TRANSFER_COMPLETE:
                    // The phone's acknowledgement of the transfer-complete request.
                    return;

                case CMD_BLOCKLIST_TIMESTAMP:
                    Answer(command, OK, BitConverter.GetBytes(BlocklistVersion));
                    return;

                case CMD_CREATE_BLOCKLIST:
                    CreateBlocklist(payload);
                    return;

                case CMD_LOGIN:
                    Login(payload);
                    return;

                case CMD_AUTHENTICATE:
                    Authenticate(payload);
                    return;

                case CMD_LOGOUT:
                    if (authenticated)
                    {
                        Report(TyraLockOperation.LoggedOut);
                    }

                    challengedAccess = null;
                    authenticated = false;
                    b3fotaRequesting = false;
                    Answer(command, OK);
                    // The lock drops the link once the answer to a logout is out.
                    sending = sending.ContinueWith(_ => DropConnection(), TaskScheduler.Default);
                    return;
            }

            if (!authenticated)
            {
                Answer(command, CMD_ERROR_LOGIN_ERROR);
                return;
            }

            switch (command)
            {
                case CMD_GET_PROPERTIES:
                    Answer(command, OK, GetProperties());
                    break;

                case CMD_GET_LOCK_DATA:
                    Answer(command, OK, GetLockData());
                    break;

                case CMD_GET_COUNTERS:
                    Answer(command, OK, GetCounters());
                    break;

                case CMD_GET_PARAMETERS:
                    Answer(command, OK, WithCRC(GetParameters()));
                    break;

                case CMD_SET_PARAMETERS:
                    if (payload.Length < PARAMETERS_LENGTH)
                    {
                        Answer(command, CMD_ERROR_INVALID_VALUE);
                        break;
                    }

                    // The block's own CRC (bytes 26-27) is made anew by the lock.
                    Parameters = payload.Take(PARAMETERS_LENGTH).ToArray();
                    Report(TyraLockOperation.ParametersWritten);
                    Answer(command, OK);
                    break;

                case CMD_CONTROL_LOCK:
                    ControlLock(payload);
                    break;

                case CMD_REGISTRATION:
                    if (payload.Length != 1 || (payload[0] != 2 && payload[0] != 3))
                    {
                        Answer(command, CMD_ERROR_INVALID_VALUE);
                        break;
                    }

                    Report(payload[0] == 2 ? TyraLockOperation.Arrived : TyraLockOperation.Left);
                    Answer(command, OK);
                    break;

                case CMD_DO_REFERENCE:
                    ReferenceDrive();
                    break;

                case CMD_FACTORY_RESET:
                    Parameters = null;
                    Blocklist = null;
                    BlocklistVersion = 0;
                    B3fotaSyncId = 0;
                    B3fotaSize = 0;
                    B3fotaOffset = 0;
                    B3fotaState = B3FOTA_NOT_STARTED;
                    b3fotaData = new byte[0];
                    b3fotaRequesting = false;
                    Report(TyraLockOperation.FactoryReset);
                    Answer(command, OK);
                    break;

                case CMD_BOOTLOAD:
                case CMD_BOOTLOAD_BLE:
                    Answer(command, OK);
                    // The lock restarts in its bootloader, which takes Intel HEX lines.
                    InBootloader = true;
                    bootloaderLine.Clear();
                    bootloaderImage.SetLength(0);
                    challengedAccess = null;
                    authenticated = false;
                    Report(TyraLockOperation.BootModeEntered);
                    break;

                case CMD_GET_BOOTLOADER_VERSION:
                    Answer(command, OK, ParseVersion(BootloaderVersion).Take(3).ToArray());
                    break;

                case CMD_B3FOTA_START_SYNC:
                    B3fotaStartSync(payload);
                    break;

                case CMD_B3FOTA_APPLY_FIRMWARE:
                    B3fotaApply(payload);
                    break;

                case CMD_B3FOTA_GET_STORAGE_SIZE:
                    Answer(command, OK, BitConverter.GetBytes(B3fotaStorageSize));
                    break;

                default:
                    Answer(command, CMD_ERROR_INVALID_CMD);
                    break;
            }
        }

        void CreateBlocklist(byte[] content)
        {
            if (content.Length < 4 || (content.Length - 4) % 5 != 0)
            {
                Answer(CMD_CREATE_BLOCKLIST, CMD_ERROR_INVALID_VALUE);
                return;
            }

            var version = BitConverter.ToUInt32(content, 0);

            if (version < BlocklistVersion)
            {
                Answer(CMD_CREATE_BLOCKLIST, CMD_ERROR_BLOCKLIST_TOO_OLD);
                return;
            }

            Blocklist = content;
            BlocklistVersion = version;
            Report(TyraLockOperation.BlocklistUpdated);
            Answer(CMD_CREATE_BLOCKLIST, OK);
        }

        void Login(byte[] payload)
        {
            challengedAccess = null;
            authenticated = false;

            if (payload.Length != 13)
            {
                Answer(CMD_LOGIN, CMD_ERROR_INVALID_VALUE);
                return;
            }

            var userId = BitConverter.ToInt32(payload, 0);
            var phoneId = BitConverter.ToInt32(payload, 4);
            var numberOfAccesses = payload[12];

            var phoneBlocked = IsBlocked(BLOCKED_PHONE, phoneId);
            var userBlocked = IsBlocked(BLOCKED_USER, userId);

            if (phoneBlocked || userBlocked)
            {
                Report(TyraLockOperation.LoginRefused);
                Answer(CMD_LOGIN, phoneBlocked && userBlocked ? CMD_ERROR_BLOCKED_PHONE_AND_USER : phoneBlocked ? CMD_ERROR_BLOCKED_PHONE : CMD_ERROR_BLOCKED_USER);
                return;
            }

            var candidates = Accesses.Where(a => a.Index >= 0 && a.Index < numberOfAccesses).ToList();

            if (candidates.Count == 0)
            {
                Report(TyraLockOperation.LoginRefused);
                Answer(CMD_LOGIN, CMD_ERROR_ACCESS_NOT_FOUND);
                return;
            }

            lock (random)
            {
                challengedAccess = candidates[random.Next(candidates.Count)];
            }

            LastLoginTime = BitConverter.ToUInt32(payload, 8);
            Answer(CMD_LOGIN, OK, new[] { (byte)challengedAccess.Index });
        }

        bool IsBlocked(byte kind, int id)
        {
            if (Blocklist == null)
            {
                return false;
            }

            for (var i = 4; i + 5 <= Blocklist.Length; i += 5)
            {
                if (Blocklist[i] == kind && BitConverter.ToInt32(Blocklist, i + 1) == id)
                {
                    return true;
                }
            }

            return false;
        }

        void Authenticate(byte[] content)
        {
            if (challengedAccess == null || challengedAccess.Content == null || !challengedAccess.Content.SequenceEqual(content))
            {
                challengedAccess = null;
                authenticated = false;
                Report(TyraLockOperation.LoginRefused);
                Answer(CMD_AUTHENTICATE, CMD_ERROR_LOGIN_ERROR);
                return;
            }

            authenticated = true;
            Report(TyraLockOperation.LoggedIn);
            Answer(CMD_AUTHENTICATE, OK);
        }

        void ControlLock(byte[] payload)
        {
            if (payload.Length != 1 || payload[0] > 1)
            {
                Answer(CMD_CONTROL_LOCK, CMD_ERROR_INVALID_VALUE);
                return;
            }

            if (motorRunning)
            {
                Answer(CMD_CONTROL_LOCK, CMD_ERROR_MOTOR_IS_RUNNING);
                return;
            }

            var unlock = payload[0] == 1;
            var runConnection = connection;

            motorRunning = true;
            Answer(CMD_CONTROL_LOCK, OK);

            Task.Delay(MotorRunMilliseconds).ContinueWith(_ =>
            {
                lock (sync)
                {
                    motorRunning = false;
                    MeasureBattery();

                    byte result;

                    if (MotorFailure)
                    {
                        result = ENGINE_FAILED;
                        Report(TyraLockOperation.EngineFailed);
                    }
                    else if (unlock)
                    {
                        result = ENGINE_DONE;
                        IsLocked = false;
                        UnlockCount++;
                        Report(TyraLockOperation.Unlocked);
                    }
                    else
                    {
                        result = ENGINE_DONE;
                        IsLocked = true;
                        LockCount++;
                        Report(TyraLockOperation.Locked);
                    }

                    if (runConnection == connection)
                    {
                        SendPacket(CMD_CONTROL_LOCK | UPSTREAM, new[] { OK, result });
                    }
                }
            }, TaskScheduler.Default);
        }

        void ReferenceDrive()
        {
            if (motorRunning)
            {
                Answer(CMD_DO_REFERENCE, CMD_ERROR_MOTOR_IS_RUNNING);
                return;
            }

            var runConnection = connection;

            motorRunning = true;

            // The drive runs to both ends before it answers.
            Task.Delay(2 * MotorRunMilliseconds).ContinueWith(_ =>
            {
                lock (sync)
                {
                    motorRunning = false;
                    MeasureBattery();

                    if (!MotorFailure)
                    {
                        IsLocked = true;
                        Report(TyraLockOperation.ReferenceDriven);
                    }
                    else
                    {
                        Report(TyraLockOperation.EngineFailed);
                    }

                    if (runConnection == connection)
                    {
                        Answer(CMD_DO_REFERENCE, MotorFailure ? CMD_ERROR_NOT_COMPLETE : OK);
                    }
                }
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// The battery is measured at rest and under the engine's load; each run wears off some
        /// of the passivation.
        /// </summary>
        void MeasureBattery()
        {
            BatteryValueBefore = Math.Clamp(Battery, 0, 255);
            BatteryValueAfter = Math.Clamp(Battery - Passivation, 0, 255);
            Passivation = Math.Max(0, Passivation - DepassivationStep);
            BatteryMeasureCount++;
        }

        void B3fotaStartSync(byte[] payload)
        {
            if (!HasFeature("B3fota"))
            {
                Answer(CMD_B3FOTA_START_SYNC, CMD_ERROR_NOT_SUPPORTED);
                return;
            }

            if (payload.Length != 8)
            {
                Answer(CMD_B3FOTA_START_SYNC, CMD_ERROR_INVALID_VALUE);
                return;
            }

            var syncId = BitConverter.ToInt32(payload, 0);
            var size = BitConverter.ToInt32(payload, 4);

            if (size <= 0 || size > B3fotaStorageSize)
            {
                Answer(CMD_B3FOTA_START_SYNC, CMD_ERROR_FILE_TOO_LARGE);
                return;
            }

            if (syncId != B3fotaSyncId || size != B3fotaSize)
            {
                // A new image: the storage is erased and the transfer starts over.
                B3fotaSyncId = syncId;
                B3fotaSize = size;
                B3fotaOffset = 0;
                B3fotaState = B3FOTA_NOT_STARTED;
                b3fotaData = new byte[size];
            }
            else if (b3fotaData.Length != size)
            {
                b3fotaData = new byte[size];
                B3fotaOffset = 0;
            }

            Answer(CMD_B3FOTA_START_SYNC, OK, new[] { (byte)Math.Min(B3fotaMaxBufferSize, 255), (byte)B3fotaState });

            if (B3fotaState == B3FOTA_NOT_STARTED || B3fotaState == B3FOTA_TRANSFERING)
            {
                b3fotaRequesting = true;
                RequestB3fotaData();
            }
        }

        void RequestB3fotaData()
        {
            var request = new byte[8];
            BitConverter.GetBytes(B3fotaSyncId).CopyTo(request, 0);
            BitConverter.GetBytes(B3fotaOffset).CopyTo(request, 4);
            SendPacket(CMD_B3FOTA_REQUEST_DATA | UPSTREAM, request);
        }

        /// <summary>
        /// The phone's answer to a data request: status, then the data from the offset asked for.
        /// A status other than OK ends the sync (the transfer resumes at the offset reached when it
        /// is started again); an OK with no data is asked again.
        /// </summary>
        void B3fotaDataReceived(byte[] payload)
        {
            if (!b3fotaRequesting)
            {
                return;
            }

            if (payload.Length < 1 || payload[0] != OK)
            {
                b3fotaRequesting = false;
                return;
            }

            var chunkLength = Math.Min(payload.Length - 1, B3fotaSize - B3fotaOffset);
            if (chunkLength > 0)
            {
                Array.Copy(payload, 1, b3fotaData, B3fotaOffset, chunkLength);
                B3fotaOffset += chunkLength;
                B3fotaState = B3FOTA_TRANSFERING;
            }

            if (B3fotaOffset >= B3fotaSize)
            {
                b3fotaRequesting = false;

                var result = CheckIntelHex(b3fotaData);

                if (result == B3FOTA_RESULT_OK)
                {
                    B3fotaState = B3FOTA_TRANSFER_COMPLETE;
                    Report(TyraLockOperation.FirmwareTransferred);
                }
                else
                {
                    B3fotaState = B3FOTA_NOT_STARTED;
                    B3fotaOffset = 0;
                }

                SendPacket(CMD_B3FOTA_TRANSFER_COMPLETE | UPSTREAM, new byte[] { result, 0, 0, 0, 0 });
                return;
            }

            var runConnection = connection;

            Task.Delay(B3FOTA_REQUEST_INTERVAL_MILLISECONDS).ContinueWith(_ =>
            {
                lock (sync)
                {
                    if (runConnection == connection && b3fotaRequesting)
                    {
                        RequestB3fotaData();
                    }
                }
            }, TaskScheduler.Default);
        }

        void B3fotaApply(byte[] payload)
        {
            if (!HasFeature("B3fota"))
            {
                Answer(CMD_B3FOTA_APPLY_FIRMWARE, CMD_ERROR_NOT_SUPPORTED);
                return;
            }

            if (payload.Length != 5)
            {
                Answer(CMD_B3FOTA_APPLY_FIRMWARE, CMD_ERROR_INVALID_VALUE);
                return;
            }

            if (BitConverter.ToInt32(payload, 0) != B3fotaSyncId || B3fotaSyncId == 0)
            {
                Answer(CMD_B3FOTA_APPLY_FIRMWARE, CMD_ERROR_NOT_FOUND);
                return;
            }

            if (B3fotaState != B3FOTA_TRANSFER_COMPLETE && B3fotaState != B3FOTA_ALREADY_APPLIED)
            {
                Answer(CMD_B3FOTA_APPLY_FIRMWARE, CMD_ERROR_NOT_COMPLETE);
                return;
            }

            if (B3fotaState == B3FOTA_TRANSFER_COMPLETE)
            {
                StartFirmware((byte[])b3fotaData.Clone());
                B3fotaState = B3FOTA_ALREADY_APPLIED;
                Report(TyraLockOperation.FirmwareApplied);
            }

            Answer(CMD_B3FOTA_APPLY_FIRMWARE, OK);
        }

        /// <summary>
        /// The bootloader takes one Intel HEX line at a time and answers "K" when its checksum
        /// holds ("E" when not); the end-of-file line writes the image and starts the firmware.
        /// </summary>
        void BootloaderReceived(byte[] data)
        {
            foreach (var b in data)
            {
                if (b != '\n')
                {
                    bootloaderLine.Add(b);
                    continue;
                }

                var line = Encoding.ASCII.GetString(bootloaderLine.ToArray()).TrimEnd('\r');
                bootloaderLine.Clear();

                var record = ParseIntelHexRecord(line);

                if (record == null)
                {
                    SendRaw(new[] { (byte)'E' });
                    continue;
                }

                var text = Encoding.ASCII.GetBytes(line + "\r\n");
                bootloaderImage.Write(text, 0, text.Length);

                if (record[3] == 0x01)
                {
                    StartFirmware(bootloaderImage.ToArray());
                    InBootloader = false;
                    Report(TyraLockOperation.FirmwareFlashed);
                }

                SendRaw(new[] { (byte)'K' });
            }
        }

        /// <summary>
        /// The lock starts the firmware of the image, whose version is the data record at address
        /// 0x0060: major, minor, revision (LE16), as the firmware files of the store stand-in hold it.
        /// </summary>
        void StartFirmware(byte[] image)
        {
            Firmware = image;
            StartCount++;
            var version = Encoding.ASCII.GetString(image).Split('\n').Select(l => ParseIntelHexRecord(l.TrimEnd('\r')))
                .FirstOrDefault(r => r != null && r[0] == 4 && r[1] == 0x00 && r[2] == 0x60 && r[3] == 0x00);
            if (version != null)
            {
                FirmwareVersion = $"{version[4]}.{version[5]}.{BitConverter.ToUInt16(version, 6)}";
            }
        }

        static byte CheckIntelHex(byte[] image)
        {
            var lines = Encoding.ASCII.GetString(image).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();

            if (lines.Count == 0 || lines.Any(l => l[0] != ':'))
            {
                return B3FOTA_RESULT_FILE_ERROR;
            }

            return lines.All(l => ParseIntelHexRecord(l) != null) ? B3FOTA_RESULT_OK : B3FOTA_RESULT_CRC_ERROR;
        }

        /// <summary>
        /// The bytes of a ":LLAAAATT...CC" line whose checksum holds, else null.
        /// </summary>
        static byte[] ParseIntelHexRecord(string line)
        {
            if (line.Length < 11 || line[0] != ':' || line.Length % 2 != 1)
            {
                return null;
            }

            var bytes = new byte[(line.Length - 1) / 2];

            for (var i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(line.Substring(1 + 2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                {
                    return null;
                }
            }

            if (bytes[0] + 5 != bytes.Length || bytes.Sum(b => b) % 256 != 0)
            {
                return null;
            }

            return bytes;
        }

        bool HasFeature(string name)
        {
            return Features.Contains(name);
        }

        /// <summary>
        /// The properties block, format version 0x0B (all flags present): protocols, transports,
        /// firmware version (revision in two bytes), capability flags, bootloader version.
        /// </summary>
        byte[] GetProperties()
        {
            var properties = new byte[22];
            var firmware = ParseVersion(FirmwareVersion);
            var bootloader = ParseVersion(BootloaderVersion);

            properties[0] = 0x0B;
            properties[1] = 0x01;
            properties[2] = 0x03;
            properties[3] = firmware[0];
            properties[4] = firmware[1];
            properties[5] = firmware[2];
            properties[6] = firmware[3];

            foreach (var feature in Features)
            {
                if (!FeaturePositions.TryGetValue(feature, out var position))
                {
                    throw new InvalidDataException($"TyraLock {Name}: unknown feature '{feature}' (known: {string.Join(", ", FeaturePositions.Keys)})");
                }

                properties[position] = 0x01;
            }

            properties[13] = bootloader[0];
            properties[14] = bootloader[1];
            properties[15] = bootloader[2];
            properties[19] = (byte)EcoModeMax;

            return properties;
        }

        /// <summary>
        /// The lock data block, format version 2, with its own CRC (DalviDex.AssistedLiving.DigitalKey's TyraLockInformationPosition).
        /// </summary>
        byte[] GetLockData()
        {
            var data = new byte[34];

            data[0] = 0x02;
            data[1] = (byte)BatteryValueBefore;
            data[2] = (byte)BatteryValueAfter;
            BitConverter.GetBytes(LastLoginTime).CopyTo(data, 8);
            BitConverter.GetBytes((ushort)(TemperatureCelsius + 273)).CopyTo(data, 12);
            BitConverter.GetBytes(B3fotaSyncId).CopyTo(data, 15);
            BitConverter.GetBytes(B3fotaOffset).CopyTo(data, 19);
            BitConverter.GetBytes(B3fotaSize).CopyTo(data, 23);
            data[27] = (byte)B3fotaState;
            BitConverter.GetBytes(MotorEffect).CopyTo(data, 28);
            BitConverter.GetBytes((ushort)BatteryResistance).CopyTo(data, 32);

            return WithCRC(data);
        }

        /// <summary>
        /// The counter block (DalviDex.AssistedLiving.DigitalKey's TyraLockCounterPosition): version 1, then two-byte counters.
        /// </summary>
        byte[] GetCounters()
        {
            var counters = new byte[17];

            counters[0] = 0x01;
            BitConverter.GetBytes((ushort)UnlockCount).CopyTo(counters, 1);
            BitConverter.GetBytes((ushort)LockCount).CopyTo(counters, 3);
            BitConverter.GetBytes((ushort)StartCount).CopyTo(counters, 5);
            BitConverter.GetBytes((ushort)BleConnectionCount).CopyTo(counters, 9);
            BitConverter.GetBytes((ushort)BtConnectionCount).CopyTo(counters, 11);
            BitConverter.GetBytes((ushort)BatteryMeasureCount).CopyTo(counters, 15);

            return counters;
        }

        byte[] GetParameters()
        {
            if (Parameters == null)
            {
                return FactoryParameters();
            }

            var parameters = new byte[PARAMETERS_LENGTH];
            Array.Copy(Parameters, parameters, Math.Min(Parameters.Length, PARAMETERS_LENGTH));
            return parameters;
        }

        /// <summary>
        /// Factory parameters (DalviDex.AssistedLiving.DigitalKey's TyraParameterPositions), made-up values: parameter file
        /// version 0, brake PWM 50/80, motor current 100 x 10, snap hold 5, BLE advertising 500,
        /// microphone 5, 3 knocks (knocking off), battery powered, battery type 1, BLE range 3,
        /// release PWM 100, reverse pulse 20, PWM 100.
        /// </summary>
        static byte[] FactoryParameters()
        {
            var parameters = new byte[PARAMETERS_LENGTH];

            parameters[2] = 50;
            parameters[3] = 80;
            parameters[6] = 100;
            parameters[7] = 10;
            parameters[8] = 5;
            BitConverter.GetBytes((ushort)500).CopyTo(parameters, 9);
            parameters[11] = 5;
            parameters[12] = 3;
            parameters[14] = 1;
            parameters[15] = 1;
            parameters[16] = 3;
            parameters[17] = 100;
            BitConverter.GetBytes((ushort)20).CopyTo(parameters, 18);
            parameters[22] = 100;

            return parameters;
        }

        /// <summary>
        /// Major, minor, revision low byte, revision high byte of "major.minor.revision".
        /// </summary>
        static byte[] ParseVersion(string version)
        {
            var parts = (version ?? "0.0.0").Split('.').Select(int.Parse).Concat(new[] { 0, 0, 0 }).ToArray();
            return new[] { (byte)parts[0], (byte)parts[1], (byte)(parts[2] & 0xFF), (byte)(parts[2] >> 8) };
        }

        static byte[] WithCRC(byte[] block)
        {
            var crc = CalculateCRC16(block, block.Length);
            return block.Concat(new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) }).ToArray();
        }

        void Report(TyraLockOperation operation)
        {
            Operations.Add(operation);
            Operated?.Invoke(operation);
        }

        void Answer(byte command, byte status, byte[] data = null)
        {
            SendPacket(command, new[] { status }.Concat(data ?? new byte[0]).ToArray());
        }

        /// <summary>
        /// Frames a packet with a new challenge and sends it on the link the phone last wrote on.
        /// </summary>
        void SendPacket(int command, byte[] body)
        {
            var length = 6 + body.Length + 2;
            var packet = new byte[length];
            var challenge = new byte[3];

            lock (random)
            {
                random.NextBytes(challenge);
            }

            sentChallenges.Add(challenge);

            packet[0] = (byte)command;
            packet[1] = (byte)(length & 0xFF);
            packet[2] = (byte)(length >> 8);
            challenge.CopyTo(packet, 3);
            body.CopyTo(packet, 6);

            var crc = CalculateCRC16(packet, length - 2);
            packet[length - 2] = (byte)(crc & 0xFF);
            packet[length - 1] = (byte)(crc >> 8);

            SendRaw(packet);
        }

        /// <summary>
        /// Sends after the write that caused it has returned, in order, as BLE indications of at
        /// most 20 bytes (RFCOMM: the whole packet); nothing of a connection that has ended.
        /// </summary>
        void SendRaw(byte[] packet)
        {
            var characteristic = link;
            var sendConnection = connection;
            var chunkSize = characteristic == Guid.Empty ? packet.Length : BLE_CHUNK_SIZE;

            sending = sending.ContinueWith(_ =>
            {
                for (var offset = 0; offset < packet.Length; offset += chunkSize)
                {
                    lock (sync)
                    {
                        if (sendConnection != connection)
                        {
                            return;
                        }
                    }

                    Send(characteristic, packet.Skip(offset).Take(chunkSize).ToArray());
                }
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// CRC-16/CCITT-FALSE (polynomial 0x1021, start 0xFFFF, no reflection, no final xor), the
        /// packet checksum of the phone's ByteHelper.CalculateCRC16.
        /// </summary>
        internal static int CalculateCRC16(byte[] data, int length)
        {
            var crc = 0xFFFF;

            for (var i = 0; i < length; i++)
            {
                crc ^= data[i] << 8;

                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }

            return crc;
        }
    }
}
