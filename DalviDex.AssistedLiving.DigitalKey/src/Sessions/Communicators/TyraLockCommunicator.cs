/*
 * Drives a Tyra lock over a session transport by turning typed calls into protocol requests, and
 * by answering requests and notifications that the lock sends on its own. Outgoing calls such as
 * login, lock control, parameters, logs and boot mode each build a small byte payload and await
 * Protocol.Request. Incoming traffic reaches ReceivedAsync and ReceivedRequest through handlers
 * attached in the constructor. Lock-control results and firmware-transfer progress then go to the
 * consumer through the public events. A firmware transfer is a stateful exchange: B3fotaStartSync
 * records a nonzero sync id, the lock then pulls data chunks that the consumer supplies, and the
 * sync ends on transfer-complete or on B3fotaStopSync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal class TyraLockCommunicator : AbstractCommunicator<TyraLockProtocol>
    {
        /// <summary>
        /// Tag passed to every Logger call in this class.
        /// </summary>
        private readonly string DEBUG_TAG = "TyraLockCommunicator";

        /// <summary>
        /// Unlike the other events, this handler returns a value: the bytes it returns become the
        /// payload of the response to the lock's data request.
        /// </summary>
        internal delegate byte[] B3fotaEventHandler(object sender, B3fotaRequestDataEventArgs e);
        internal event B3fotaEventHandler OnB3fotaRequestData;

        internal EventHandler<LockControlledEventArgs> OnLockControlled;
        internal EventHandler<B3fotaTransferCompleteEventArgs> OnB3fotaTransferComplete;
        internal EventHandler<B3fotaErrorEventArgs> OnB3fotaError;

        /// <summary>
        /// Nonzero while a firmware sync is active and zero otherwise (see IsB3fotaSyncActive), so
        /// starting a sync with id 0 leaves it looking inactive.
        /// </summary>
        internal int B3fotaSyncId { get; set; }
        /// <summary>
        /// Comes from the first byte of the start-sync response, so it is 0–255, and is handed to
        /// the data handler as MaxNbrOfBytes.
        /// </summary>
        private int B3fotaMaxBufferSize;

        /// <summary>
        /// Set whenever an incoming request is answered with an error code; B3fotaStopSync waits on
        /// it to learn that the lock's next data request was refused.
        /// </summary>
        readonly AutoResetEvent ResponseToIncomingRequestFail;

        public TyraLockCommunicator(SharedCore.Sessions.Transports.AbstractSessionTransport transport) 
            : base(new TyraLockProtocol(transport))
        {
            // Both handlers are attached before any request is made, so unsolicited lock traffic
            // is routed from the start.
            Protocol.OnReceivedAsync += (sender, e) => ReceivedAsync(e);
            Protocol.OnReceivedRequest += (sender, e) => ReceivedRequest(e);

            B3fotaSyncId = 0;
            B3fotaMaxBufferSize = 0;
            ResponseToIncomingRequestFail = new AutoResetEvent(false);
        }

        public override void Dispose()
        {
            // Handlers are cleared after the base dispose so the communicator no longer holds
            // references to consumer callbacks.
            base.Dispose();

            OnLockControlled = null;
            OnB3fotaRequestData = null;

            OnB3fotaTransferComplete = null;
            OnB3fotaError = null;
        }

        internal async override Task<bool> Cleanup(bool forced = false)
        {
            // Any active firmware sync is stopped first, while the base session may still be
            // connected, so the stop can wait for the lock's next request to be refused.
            await B3fotaStopSync();
            return await base.Cleanup(forced);
        }

        /// <summary>
        /// Handles notifications the lock pushes without a pending request; only CMD_CONTROL_LOCK
        /// produces an event, and other commands are just logged.
        /// </summary>
        private void ReceivedAsync(TyraLockProtocolReceivedAsyncEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, $"Received async (cmd:{e.Command}, errorCode:{e.ErrorCode})");

            switch(e.Command)
            {
                case TyraLockProtocolCommand.CMD_CONTROL_LOCK:
                    if (OnLockControlled != null)
                    {
                        var lockControlledArgs = new LockControlledEventArgs();
                        // Success reflects the protocol error code, while
                        // LockEngineControlSuccessfull below reflects the optional payload; the
                        // two are reported separately.
                        lockControlledArgs.Success = e.ErrorCode == TyraLockProtocolErrorCode.CMD_ERROR_NO_ERROR;

                        if (e.Payload.Length > 0)
                        {
                            Logger.Debug(DEBUG_TAG, $"LockControlEvent contains extra Payload: {ByteHelper.ByteArrayToString(e.Payload)}");
                            // Only a first payload byte of 4 marks the engine operation as failed.
                            // For example, payload {04} gives false, while {00} or {01 02} gives
                            // true.
                            if (e.Payload[0] == 4)
                            {
                                Logger.Debug(DEBUG_TAG, $"LockControlEvent Payload indicates operation failed: {e.Payload?[0]}");

                                lockControlledArgs.LockEngineControlSuccessfull = false;
                            }
                            else
                            {
                                Logger.Debug(DEBUG_TAG, $"LockControlEvent Payload indicates operation was successfull: {e.Payload?[0]}");

                                lockControlledArgs.LockEngineControlSuccessfull = true;
                            }
                            
                        }
                        else
                        {
                            Logger.Debug(DEBUG_TAG, $"LockControlEvent has no extra Payload, setting default args");
                            // An empty payload counts as engine success, so older or shorter
                            // notifications still report a working lock engine.
                            lockControlledArgs.LockEngineControlSuccessfull = true;
                        }
                        
                        OnLockControlled(this, lockControlledArgs);
                    }
                    break;
            }
        }

        /// <summary>
        /// Every incoming request gets exactly one Respond call, including commands not listed
        /// below; those are answered with NO_ERROR and an empty payload.
        /// </summary>
        private void ReceivedRequest(TyraLockProtocolReceivedRequestEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, $"Received request (cmd:{e.Command})");

            // The work runs on the thread pool, so the protocol's event callback returns at once
            // while the consumer handler and the response run separately.
            Task.Run(async () =>
            {
                var errorCode = TyraLockProtocolErrorCode.CMD_ERROR_NO_ERROR;
                var response = new byte[]{};

                switch(e.Command)
                {
                    case TyraLockProtocolCommand.CMD_B3FOTA_REQUEST_DATA:
                        Logger.Debug(DEBUG_TAG, $"B3FOTA just request data with nbr bytes: {e.Payload.Length}");

                        if (!IsB3fotaSyncActive())
                        {
                            Logger.Debug(DEBUG_TAG, "Ignored... no active B3FOTA sync");
                            errorCode = TyraLockProtocolErrorCode.CMD_ERROR_NOT_FOUND;
                        }
                        else if (e.Payload.Length != 8)
                        {
                            errorCode = TyraLockProtocolErrorCode.CMD_ERROR_INVALID_PARAM;
                        }
                        else if (OnB3fotaRequestData == null)
                        {
                            errorCode = TyraLockProtocolErrorCode.CMD_ERROR_NOT_FOUND;
                        }
                        else
                        {
                            // ask consumer to upload data                            
                            var args = new B3fotaRequestDataEventArgs();
                            args.MaxNbrOfBytes = B3fotaMaxBufferSize;
                            // The sync id sent by the lock is passed on as received; it is not
                            // compared with B3fotaSyncId here.
                            args.SyncId = ByteHelper.ByteArrayToInt(e.Payload, 0);
                            args.Offset = ByteHelper.ByteArrayToInt(e.Payload, 4);
                            
                            Logger.Debug(DEBUG_TAG, $"... MaxNbrOfBytes; {args.MaxNbrOfBytes}");
                            Logger.Debug(DEBUG_TAG, $"... SyncId; {args.SyncId}");
                            Logger.Debug(DEBUG_TAG, $"... Offset; {args.Offset}");

                            try
                            {
                                // The handler runs synchronously inside this task; whatever array
                                // it returns, empty or full, is sent back as the chunk.
                                response = OnB3fotaRequestData(this, args);
                            }
                            catch (Exception ex)
                            {
                                Logger.Warn(DEBUG_TAG, "B3FOTA data-request handler failed!", ex);
                                response = new byte[]{};
                                // A throwing handler turns into a NOT_FOUND answer, so the lock
                                // still gets a reply and the error path below runs.
                                errorCode = TyraLockProtocolErrorCode.CMD_ERROR_NOT_FOUND;
                            }
                        }

                        break;
                    
                    case TyraLockProtocolCommand.CMD_B3FOTA_TRANSFER_COMPLETE:
                        Logger.Debug(DEBUG_TAG, $"B3FOTA transfer complete");

                        if (!IsB3fotaSyncActive())
                        {
                            Logger.Debug(DEBUG_TAG, "Ignored... no active B3FOTA sync");
                            errorCode = TyraLockProtocolErrorCode.CMD_ERROR_NOT_FOUND;
                        }
                        else if (e.Payload.Length != 5)
                        {
                            errorCode = TyraLockProtocolErrorCode.CMD_ERROR_INVALID_PARAM;
                        }
                        break;
                }

                try
                {
                    Logger.Debug(DEBUG_TAG, "... responding with data");
                    // Responding happens before any consumer completion event, so the lock is
                    // acknowledged even if a later handler is slow.
                    await Protocol.Respond(e.Command, errorCode, response);
                }
                catch (Exception ex)
                {
                    // A failed Respond raises its own error event but leaves errorCode unchanged,
                    // so a successful transfer-complete still goes on to the completion branch
                    // below.
                    Logger.Warn(DEBUG_TAG, "Failed responding to B3FOTA data-request!", ex);

                    if (OnB3fotaError != null)
                    {
                        var args = new B3fotaErrorEventArgs();
                        args.SyncId = B3fotaSyncId;
                        args.ErrorCode = B3fotaErrorCode.REQUEST_DATA_RESPONSE_FAILED;
                        args.Exception = ex;

                        OnB3fotaError(this, args);
                    }
                }

                if (errorCode == TyraLockProtocolErrorCode.CMD_ERROR_NO_ERROR)
                {
                    switch (e.Command)
                    {
                        case TyraLockProtocolCommand.CMD_B3FOTA_TRANSFER_COMPLETE:
                            if (OnB3fotaTransferComplete != null)
                            {
                                var args = new B3fotaTransferCompleteEventArgs();
                                // The sync id is copied into the args before it is cleared, so the
                                // consumer still sees which sync finished.
                                args.SyncId = B3fotaSyncId;
                                args.Result = (B3fotaTransferCompleteResult) e.Payload[0];
                                args.Message = ByteHelper.ByteArrayToShort(e.Payload, 1);

                                // Clearing the id ends the sync, and later data requests are
                                // answered with NOT_FOUND.
                                B3fotaSyncId = 0;
                                OnB3fotaTransferComplete(this, args);
                            }
                            break;
                    }
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, $"Response was NOT success due to ErrorCode: {errorCode}");

                    // This Set releases a B3fotaStopSync that is waiting. Stopping clears the sync
                    // id, so the next data request fails the IsB3fotaSyncActive check and reaches
                    // here.
                    ResponseToIncomingRequestFail.Set();

                    if (OnB3fotaError != null)
                    {
                        var args = new B3fotaErrorEventArgs();
                        args.SyncId = B3fotaSyncId;
                        args.ErrorCode = B3fotaErrorCode.REQUEST_DATA_RESPONSE_FAILED;
                        // Every refused request, including one refused because the sync was
                        // stopped, is reported as REQUEST_DATA_RESPONSE_FAILED with a
                        // BluetoothInvalidCommand exception.
                        args.Exception = new DigitalKeyException(DigitalKeyErrorCode.BluetoothInvalidCommand);

                        OnB3fotaError(this, args);
                    }
                }
            });
        }

        public async Task<uint> GetBlacklistVersion()
        {
            var response = await Protocol.Request(TyraLockProtocolCommand.CMD_BLOCKLIST_TIMESTAMP);
            // An empty reply is rejected; the first four bytes are then read as an unsigned
            // version stamp.
            if (response.Length == 0)
            {
                throw new ArgumentNullException("response");
            }

            return BitConverter.ToUInt32(response, 0);
        }

        public Task UpdateBlacklist(string base64EncodedData)
        {
            // The caller supplies the blocklist already encoded; it is decoded here and sent as
            // raw bytes.
            var blacklist = Convert.FromBase64String(base64EncodedData);
            return Protocol.Request(TyraLockProtocolCommand.CMD_CREATE_BLOCKLIST, blacklist);
        }

        public async Task<int> Login(int userId, int phoneId, int numberofAccesses)
        {
            // Current UTC time from DateTimeHandler, cast to 32 bits for the login frame.
            uint timestamp = (uint)DateTimeHandler.GetUTCTime();
            // A 13-byte frame: userId, phoneId and timestamp, each least-significant byte first,
            // then one byte for the access count. For example, userId 0x01020304 becomes 04 03 02
            // 01, and numberofAccesses 300 keeps only its low byte, 44.
            var reqData = new byte[]
            {
                (byte)((userId >> 0) & 0xFF),
                (byte)((userId >> 8) & 0xFF),
                (byte)((userId >> 16) & 0xFF),
                (byte)((userId >> 24) & 0xFF),
                (byte)((phoneId >> 0) & 0xFF),
                (byte)((phoneId >> 8) & 0xFF),
                (byte)((phoneId >> 16) & 0xFF),
                (byte)((phoneId >> 24) & 0xFF),
                (byte)((timestamp >> 0) & 0xFF),
                (byte)((timestamp >> 8) & 0xFF),
                (byte)((timestamp >> 16) & 0xFF),
                (byte)((timestamp >> 24) & 0xFF),
                (byte)numberofAccesses
            };

            var response = await Protocol.Request(TyraLockProtocolCommand.CMD_LOGIN, reqData);

            // The lock must answer with exactly one byte, which is returned as an int in the range
            // 0–255.
            if (response.Length == 1)
            {
                return response[0];
            }

            throw new Exception("Invalid response!");
        }

        public Task Authenticate(string base64EncodedData)
        {
            var challenge = Convert.FromBase64String(base64EncodedData);
            return Protocol.Request(TyraLockProtocolCommand.CMD_AUTHENTICATE, challenge);
        }

        /// <summary>
        /// Lock and Unlock share CMD_CONTROL_LOCK and differ only in the byte sent (0 or 1); the
        /// engine result arrives later through OnLockControlled.
        /// </summary>
        public Task Lock()
        {
            var reqData = new byte[] {0};
            return Protocol.Request(TyraLockProtocolCommand.CMD_CONTROL_LOCK, reqData);
        }

        public Task Unlock()
        {
            var reqData = new byte[] {1};
            return Protocol.Request(TyraLockProtocolCommand.CMD_CONTROL_LOCK, reqData);

        }

        /// <summary>
        /// Arrive and leave share CMD_REGISTRATION and are told apart by the byte values 2 and 3.
        /// </summary>
        public Task RegisterArrive()
        {
            var reqData = new byte[] {2};
            return Protocol.Request(TyraLockProtocolCommand.CMD_REGISTRATION, reqData);
        }

        public Task RegisterLeave()
        {
            var reqData = new byte[] {3};
            return Protocol.Request(TyraLockProtocolCommand.CMD_REGISTRATION, reqData);
        }

        public Task<byte[]> GetParameters()
        {
            return Protocol.Request(TyraLockProtocolCommand.CMD_GET_PARAMETERS);
        }

        public Task SetParameters(byte[] parameters)
        {
            return Protocol.Request(TyraLockProtocolCommand.CMD_SET_PARAMETERS, parameters);
        }

        public Task<byte[]> GetInformation()
        {
            return Protocol.Request(TyraLockProtocolCommand.CMD_GET_LOCK_DATA);
        }

        public Task<byte[]> GetProperties()
        {
            return Protocol.Request(TyraLockProtocolCommand.CMD_GET_PROPERTIES);
        }

        /// <summary>
        /// The log type goes out as a single byte, so only enum values up to 255 are sent intact.
        /// </summary>
        public Task<byte[]> GetLog(LogType log)
        {
            var reqData = new byte[] { (byte) log};

            return Protocol.Request(TyraLockProtocolCommand.CMD_GET_LOG, reqData);
        }

        public async Task<SoftwareVersion> GetBootloaderVersion()
        {
            var response = await Protocol.Request(TyraLockProtocolCommand.CMD_GET_BOOTLOADER_VERSION);

            // At least three bytes are required before the reply is handed to
            // SoftwareVersion.Build.
            if (response.Length < 3)
            {
                throw new Exception("Invalid/no response!");
            }

            return SoftwareVersion.Build (response);
        }

        public Task<byte[]> GetTestData()
        {
            // The test-data request always carries a single zero byte.
            var reqData = new byte[] { 0 };

            return Protocol.Request(TyraLockProtocolCommand.CMD_GET_TEST_DATA, reqData);
        }

        public Task<byte[]> GetCounters()
        {
            return Protocol.Request(TyraLockProtocolCommand.CMD_GET_COUNTERS);
        }

        /// <summary>
        /// Classic maps to CMD_BOOTLOAD and LE to CMD_BOOTLOAD_BLE; any other value throws before
        /// anything is sent.
        /// </summary>
        public async Task SetBootMode(TyraBootmode bootmode)
        {
            switch (bootmode)
            {
                case TyraBootmode.Classic:
                    await Protocol.Request(TyraLockProtocolCommand.CMD_BOOTLOAD);
                    break;

                case TyraBootmode.LE:
                    await Protocol.Request(TyraLockProtocolCommand.CMD_BOOTLOAD_BLE);
                    break;

                default:
                    throw new Exception("Unsupported bootmode");
            }
        }

        public Task ReferenceDrive()
        {
            // Passes 10 as the extra argument of Request, as the firmware calls below pass 20 and
            // 40.
            return Protocol.Request(TyraLockProtocolCommand.CMD_DO_REFERENCE, 10);
        }

        public Task FactoryReset()
        {
            return Protocol.Request(TyraLockProtocolCommand.CMD_FACTORY_RESET);
        }

        public Task Logout()
        {
            return Protocol.Request(TyraLockProtocolCommand.CMD_LOGOUT);
        }

        /// <summary>
        /// Opens a firmware transfer: sends sync id and total size, then records the lock's chunk
        /// limit and sync state.
        /// </summary>
        public async Task<B3fotaSyncState> B3fotaStartSync(int syncId, int size)
        {
            byte[] reqData = new byte[8];

            // The id is stored before the request is awaited, so data requests the lock sends
            // right after starting are already accepted.
            B3fotaSyncId = syncId;
            var tmp = ByteHelper.IntToByteArray(syncId);
            // The request holds two 4-byte values, the sync id at offset 0 and the size at offset
            // 4, matching the layout of the data request parsed in ReceivedRequest.
            Buffer.BlockCopy(tmp, 0, reqData, 0, 4);
            tmp = ByteHelper.IntToByteArray(size);
            Buffer.BlockCopy(tmp, 0, reqData, 4, 4);

            var response = await Protocol.Request(TyraLockProtocolCommand.CMD_B3FOTA_START_SYNC, reqData, 20);

            if (response.Length < 2)
            {
                throw new Exception("Invalid/no response!");
            }

            B3fotaMaxBufferSize = response[0];
            // Byte 1 of the reply is the sync state, with NOT_STARTED passed as the fallback
            // value.
            return EnumUtils.ParseEnum(response[1], B3fotaSyncState.NOT_STARTED);
        }

        /// <summary>
        /// Returns true only when an active sync was stopped and the lock's next request was seen
        /// being refused within the timeout. It returns false when no sync was active, when the
        /// transport is disconnected (the id is still cleared), or when the wait times out.
        /// </summary>
        public async Task<bool> B3fotaStopSync(int timeoutSeconds = 30)
        {
            if (IsB3fotaSyncActive())
            {
                B3fotaSyncId = 0;

                if (Protocol.Transport.Connected)
                {
                    Logger.Debug(DEBUG_TAG, "*** Waiting for incoming request to fail!");
                    
                    // The blocking WaitOne runs on a pool thread so the caller's async context is
                    // not held for up to timeoutSeconds.
                    bool timeoutOccurred = await Task.Run(() => {
                        return !ResponseToIncomingRequestFail.WaitOne(TimeSpan.FromSeconds(timeoutSeconds));
                    });

                    if(timeoutOccurred)
                    {
                        Logger.Warn(DEBUG_TAG, "B3FOTA timeout waiting for failing an incoming request");
                    }
                    else
                    {
                        Logger.Debug(DEBUG_TAG, "B3FOTA stopped successfully");
                        return true;
                    }
                }
                else
                {
                    Logger.Debug(DEBUG_TAG, "Not connected -- skip B3fotaStopSync on Transport level");
                }
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "No active B3Fota -- skip B3fotaStopSync");
            }

            return false;
        }

        public bool IsB3fotaSyncActive()
        {
            return B3fotaSyncId != 0;         
        }

        /// <summary>
        /// Sends a 5-byte request: sync id in bytes 0–3 and a flag in byte 4, which is 1 for
        /// BootloaderOnly and 0 for any other content type.
        /// </summary>
        public async Task B3fotaApplyFirmware(int syncId, FirmwareContentType contentType)
        {
            byte[] reqData = new byte[5];

            var tmp = ByteHelper.IntToByteArray(syncId);
            Buffer.BlockCopy(tmp, 0, reqData, 0, 4);

            reqData[4] = (byte) (contentType == FirmwareContentType.BootloaderOnly ? 1 : 0);

            await Protocol.Request(TyraLockProtocolCommand.CMD_B3FOTA_APPLY_FIRMWARE, reqData, 40);
        }

        public async Task<int> B3fotaGetStorageSize()
        {
            var response = await Protocol.Request(TyraLockProtocolCommand.CMD_B3FOTA_GET_STORAGE_SIZE);

            // Replies that are null or shorter than four bytes are rejected; the first four bytes
            // hold the storage size.
            if (response == null || response.Length < 4)
            {
                throw new Exception("Invalid/no response!");
            }

            return ByteHelper.ByteArrayToInt(response, 0);
        }
    }
}
