/*
 * Drives a lock over HaraldLockProtocol: each public method builds a command payload, sends it
 * with Protocol.Inquire, and returns the lock's reply bytes or a value decoded from them. Raw
 * memory access goes through ReadFromMemory and WriteToMemory, which share one five-byte header
 * layout; the log, parameter, EE-data and key-file reads are fixed address windows over them.
 * ReadKeyFileHeader stores the key-file read and write addresses in fields, and SendKeyfile writes
 * from the stored write address, so the header must be read first on the same instance.
 * GetKeyFileVersion and ShouldUpdateKeyFileInLock both cache the lock's key-file version in a
 * field.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using SharedCore.Time;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal class HaraldLockCommunicator : AbstractCommunicator <HaraldLockProtocol>
    {
        // Debug tag
        private const string DEBUG_TAG = "HaraldLockCommunicator";

        // Addresses
        private int WriteAddress = 0;
        /// <summary>
        /// Filled from the key-file table by ReadKeyFileHeader; until then both addresses are zero.
        /// </summary>
        private int ReadAddress = 0;
        /// <summary>
        /// Zero means not yet read, so GetKeyFileVersion re-reads the header while it stays zero.
        /// </summary>
        private int LockKeyFileVersion = 0;

        public HaraldLockCommunicator(AbstractSessionTransport transport, ISettingsManager settings) : base(new HaraldLockProtocol(transport,settings))
        {
        }

        /// <summary>
        /// Returns the 16-bit value at offset 8 of the key-file header. The header is read only
        /// when no version is cached yet, and that read also refreshes ReadAddress and
        /// WriteAddress.
        /// </summary>
        public async Task<int> GetKeyFileVersion()
        {
            if(LockKeyFileVersion != 0)
            {
                // No need to ask for this since the Communicator should be a new one at each new operation (archive, restore, synchronize)
                return LockKeyFileVersion;
            }
            byte[] head = await ReadKeyFileHeader();
            LockKeyFileVersion = ByteHelper.ByteArrayToShort(head, 8);
            return LockKeyFileVersion;
        }

        /// <summary>
        /// Asks the lock to enter its bootloader with PDU_BOOTLOADER. A lost Bluetooth connection
        /// counts as success, any other DigitalKeyException is rethrown, and other exception types
        /// pass through uncaught.
        /// </summary>
        public async Task SetBootMode()
        {
            try
            {
                await Protocol.Inquire(HaraldLockProtocolCommand.PDU_BOOTLOADER, 10);
                return;
            }
            catch (DigitalKeyException e)
            {
                if(e.GetEnumErrorCode() == DigitalKeyErrorCode.BluetoothConnectionLost)
                {
                    Logger.Debug(DEBUG_TAG, "Ignoring error/exception due to connection loss as this was expected");
                    return;
                } else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Sends a 16-byte login record of six address bytes followed by ten name bytes. Returns
        /// false only when the inquiry throws and the protocol state is INQUIRY_FAILED; any other
        /// failure is rethrown.
        /// </summary>
        public async Task<bool> Login(string user, string btaddr)
        {
            // Max 10 chars in user name
            var len = user.Length > 10 ? 10 : user.Length;

            // Decode BT address
            byte[] address;
            try
            {
                address = ByteHelper.HexStringToByteArray(btaddr);
                // The address must decode to exactly six bytes; otherwise, or if decoding throws,
                // six zero bytes are sent instead.
                if (address.Length != 6)
                {
                    // Bad address
                    address = new byte[6];
                }
            }
            catch (Exception)
            {
                // Bad address
                address = new byte[6];
            }

            char[] name = user.ToCharArray();
            byte[] uinfo = new byte[16];

            // Copy address (6 bytes)
            for (int i = 0; i < 6; i++)
            {
                uinfo[i] = address[i];
            }

            // Copy name
            for (int i = 0; i < len; i++)
            {
                // Each char is cast to a byte, keeping only its low eight bits.
                uinfo[6 + i] = (byte)name[i];
            }
            // Names shorter than ten chars are padded with '@', and longer names are cut to ten.
            // For user "anna", bytes 6 to 9 hold the name and bytes 10 to 15 hold '@'.
            for (int i = len; i < 10; i++)
            {
                uinfo[6 + i] = (byte)'@';
            }

            try
            {
                // 3 attempts
                await Protocol.Inquire(HaraldLockProtocolCommand.PDU_LOGIN, uinfo, 3);
            }
            catch (Exception e)
            {
                if(Protocol.GetState() == HaraldLockProtocolState.INQUIRY_FAILED)
                {
                    return false;
                }
                else
                {
                    // Can also be disconnect by timeout
                    throw e;
                }
            }
            return true; // OK 
        }

        /// <summary>
        /// Lock and Unlock use the same PDU_CONTROL_LOCK_DELAYED command and differ only in the
        /// one-byte parameter: 1 for lock, 0 for unlock.
        /// </summary>
        public async Task Lock()
        {
            var param = new byte[] { 1 };
            await Protocol.Inquire(HaraldLockProtocolCommand.PDU_CONTROL_LOCK_DELAYED, param);
        }

        public async Task Unlock()
        {
            var param = new byte[] { 0 };
            await Protocol.Inquire(HaraldLockProtocolCommand.PDU_CONTROL_LOCK_DELAYED, param);
        }

        public async Task<byte[]> GetSoftwareVersion()
        {
            byte[] version = await Protocol.Inquire(HaraldLockProtocolCommand.PDU_SW_VERSION, 3);
            return DecodeVersion(version);
        }

        /// <summary>
        /// Returns three bytes: major, minor and a zero. A one-byte reply gives 1.0.0. A text reply
        /// such as "v1.2" is split at the first 'v' and first '.', giving start 0, middle 2, major
        /// "1" and minor "2", so 1.2.0. If parsing throws, 2.0.0 is returned.
        /// </summary>
        private byte[] DecodeVersion(byte[] ver)
        {
            byte[] rc = new byte[3];
            rc[2] = 0;
            string value = System.Text.Encoding.UTF8.GetString(ver, 0, ver.Length);
            if (ver.Length == 1)
            {
                // Old version (firmware without explicit versioning)
                rc[0] = 1;
                rc[1] = 0;
            }
            else
            {
                // Metal lock Version "v1.2"
                try
                {
                    int start = value.IndexOf("v");
                    int middle = value.IndexOf(".");
                    string major = value.Substring(start + 1, middle - 1);
                    string minor = value.Substring(middle + 1);
                    rc[0] = (byte)short.Parse(major);
                    rc[1] = (byte)short.Parse(minor);
                }
                catch (Exception)
                {
                    rc[0] = 2; // Gamel version
                    rc[1] = 0;
                }
            }
            return rc;
        }

        /// <summary>
        /// Reads 864 bytes of the lock's log from address 14336 and writes them to the debug log.
        /// </summary>
        public async Task<byte[]> ReadLogg()
        {
            byte[] buff = await ReadFromMemory(14336, 864);
            Logger.Debug(DEBUG_TAG,"Logg table :" + ByteHelper.ByteArrayToString(buff, buff.Length));
            return buff;
        }

        public async Task<byte[]> ReadParameters()
        {
            // Raw 64-byte parameter block at address 128; WriteParameters writes the same window.
            byte[] buff = await ReadFromMemory(128, 64);
            Logger.Debug(DEBUG_TAG, "Parameters :" + ByteHelper.ByteArrayToString(buff, buff.Length));
            return buff;
        }
        
        /// <summary>
        /// Unlike the raw memory read, this asks the lock for one parameter group, identified by
        /// its HaraldParameterType value, through PDU_GET_PARAMETER.
        /// </summary>
        public async Task<byte[]> ReadParameters(HaraldParameterType parametersToRead)
        {
            var param = new byte[] { (byte)parametersToRead };
            return await Protocol.Inquire(HaraldLockProtocolCommand.PDU_GET_PARAMETER, param);
        }

        public async Task WriteParameters(byte[] data)
        {
            // data must hold at least 64 bytes, since WriteToMemory copies exactly 64 from it; any
            // bytes beyond 64 are not written.
            await WriteToMemory(128, 64, data);
            Logger.Debug(DEBUG_TAG, "Writinig Parameters :" + ByteHelper.ByteArrayToString(data, data.Length));
        }

        public async Task<byte[]> ReadEEdata()
        {
            // EE data is the 128 bytes at address 192, directly after the parameter window (128 +
            // 64).
            byte[] buff = await ReadFromMemory(192, 128);
            Logger.Debug(DEBUG_TAG, "EEData :" + ByteHelper.ByteArrayToString(buff, buff.Length));
            return buff;
        }

        /// <summary>
        /// Performs two reads. The first is a 4-byte table at address 342 whose two 16-bit values
        /// are the key-file read and write addresses. The second is the 25-byte header at the read
        /// address. Both addresses are kept in fields, and SendKeyfile depends on WriteAddress.
        /// </summary>
        public async Task<byte[]> ReadKeyFileHeader()
        {
            byte[] keyFileTable = await ReadFromMemory(342, 4);
            Logger.Debug(DEBUG_TAG, "KeyfileTable :" + ByteHelper.ByteArrayToString(keyFileTable, keyFileTable.Length));

            // Read and write address
            ReadAddress = ByteHelper.ByteArrayToShort(keyFileTable, 0);
            WriteAddress = ByteHelper.ByteArrayToShort(keyFileTable, 2);
            Logger.Debug(DEBUG_TAG, "ReadAddress :" + ReadAddress.ToString());

            // Keyfile-header
            byte[] keyFileHeader = await ReadFromMemory(ReadAddress, 25);
            Logger.Debug(DEBUG_TAG, "KeyfileHeader :" + ByteHelper.ByteArrayToString(keyFileHeader, keyFileHeader.Length));
            return keyFileHeader;
        }

        /// <summary>
        /// Decides from the 25-byte header whether the phone should write its key file to the lock.
        /// Byte 0 is taken as the boot-load version, offset 6 as the active key count, and offset 8
        /// as the lock's key-file version, which also replaces the cached one. The result is
        /// computed synchronously and wrapped in a completed task.
        /// </summary>
        public Task<bool> ShouldUpdateKeyFileInLock(int versionInPhoneStorage, byte[] keyFileHeader, bool passthruIsUsed)
        {
            int nrOfActiveKeys = ByteHelper.ByteArrayToShort(keyFileHeader, 6);
            LockKeyFileVersion = ByteHelper.ByteArrayToShort(keyFileHeader, 8);
            var bootLoadVersion = ByteHelper.ByteToInt(keyFileHeader[0]);

            if (bootLoadVersion < 6)
            {
                // Harald lock
                if (LockKeyFileVersion == 255 || LockKeyFileVersion == 65535)
                {
                    // Local timelimit (at lock level) has nearly reached, we should archive the data (without timeliumit/local timelimit)
                    Logger.Info(DEBUG_TAG,"Keyfile wrap-around reached in lock");
                    return Task.FromResult(true);
                }
            }
            else if (bootLoadVersion == 65535)
            {
                // Do not bother about wrap-around for unlimited lock since no timelimit
                // 0xFFFF indicates an unlimited number of operations
                return Task.FromResult(true);
            }
            Logger.Info(DEBUG_TAG, string.Format("Keyfile versions, Phone: {0}, Lock: {1}", versionInPhoneStorage, LockKeyFileVersion));
            // After the wrap-around test, three conditions are checked in order: passthru use, a
            // newer phone version, then an empty key file. Example: phone version 12, lock version
            // 12, three keys and no passthru give false; phone version 13 gives true.
            if (passthruIsUsed)
            {
                Logger.Info(DEBUG_TAG, "Passthru used, update Keyfile needed.");
                return Task.FromResult(true);
            }
            else if (versionInPhoneStorage > LockKeyFileVersion)
            {
                return Task.FromResult(true);
            }
            else if(nrOfActiveKeys == 0)
            {
                Logger.Info(DEBUG_TAG, "Empty keyfile in lock");
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Sends six bytes of local time: the year reduced to its last two digits, then month, day,
        /// hour, minute and second.
        /// </summary>
        public async Task SetTime()
        {
            byte[] timeData = new byte[6];
            var time = TimeManager.GetTimeLocal();

            timeData[0] = (byte)(time.Year % 100);
            timeData[1] = (byte)time.Month;
            timeData[2] = (byte)time.Day;
            timeData[3] = (byte)time.Hour;
            timeData[4] = (byte)time.Minute;
            timeData[5] = (byte)time.Second;
            await Protocol.Inquire(HaraldLockProtocolCommand.PDU_SET_TIME, timeData);
        }

        /// <summary>
        /// The payload is a five-byte header followed by len bytes of data. The header holds a zero
        /// byte, len as low then high byte, and addr as low then high byte, so only the low 16 bits
        /// of len and addr are sent. BlockCopy throws if data is shorter than len.
        /// </summary>
        public async Task WriteToMemory(int addr, int len, byte[] data)
        {
            byte[] writeMemData = new byte[5 + len];
            writeMemData[0] = 0x00;
            writeMemData[1] = (byte)(len & 0xFF);
            writeMemData[2] = (byte)((len & 0xFF00) >> 8);
            writeMemData[3] = (byte)(addr & 0xFF);
            writeMemData[4] = (byte)((addr & 0xFF00) >> 8);
            Buffer.BlockCopy(data, 0, writeMemData, 5, len);
            await Protocol.Inquire(HaraldLockProtocolCommand.PDU_WRITE_MEM, writeMemData);
        }

        /// <summary>
        /// Uses the same five-byte header as WriteToMemory but sends no data. Example: address
        /// 14336 (0x3800) and length 864 (0x0360) give the bytes 00 60 03 00 38.
        /// </summary>
        public Task<byte[]> ReadFromMemory(int addr, int len)
        {
            byte[] readCmd = new byte[5];
            readCmd[0] = 0x00;
            readCmd[1] = (byte)(len & 0xFF);
            readCmd[2] = (byte)((len & 0xFF00) >> 8);
            readCmd[3] = (byte)(addr & 0xFF);
            readCmd[4] = (byte)((addr & 0xFF00) >> 8);
            return Protocol.Inquire(HaraldLockProtocolCommand.PDU_READ_MEM, readCmd);
        }

        /// <summary>
        /// Writes the file to the lock starting at WriteAddress, so ReadKeyFileHeader must run
        /// first on this instance; while WriteAddress is still zero, the data goes to address 0.
        /// The file is split into chunks of at most 1000 bytes, so 2500 bytes become writes of 1000
        /// at W, 1000 at W+1000 and 500 at W+2000. An empty array sends nothing.
        /// </summary>
        public async Task SendKeyfile(byte[] fileData)
        {
            var baseAddr = WriteAddress;
            var max_buffer_size = 1000; // with a size of 1400 it has to be divided since send buffer in Fire 7 is 1400 bytes. 
            var bytesLeft = fileData.Length;
            var bytesSent = 0;

            while (bytesLeft > 0)
            {
                // Actual bytes to send
                var len = bytesLeft > max_buffer_size ? max_buffer_size : bytesLeft;

                var file = new byte[len];
                Buffer.BlockCopy(fileData, bytesSent, file, 0, len);

                // Write file data (including header)
                await WriteToMemory(baseAddr + bytesSent, len, file);

                // Number of bytes sent in total
                bytesSent += len;
                bytesLeft -= len;
            }
        }

        /// <summary>
        /// Sends PDU_KEYLIST_COMMIT with no payload.
        /// </summary>
        public Task CommitKeyfile()
        {
            return Protocol.Inquire(HaraldLockProtocolCommand.PDU_KEYLIST_COMMIT);
        }

        /// <summary>
        /// The passthru calls are thin wrappers: the challenge and seeds are returned as the lock's
        /// raw reply, and the response bytes are passed through unchanged.
        /// </summary>
        public Task<byte[]> GetPassthruChallengeFromLock()
        {
            return Protocol.Inquire(HaraldLockProtocolCommand.PDU_PASSTHRU_CHAL);
        }

        public Task WritePassthruResponseToLock(byte[] response)
        {
            return Protocol.Inquire(HaraldLockProtocolCommand.PDU_PASSTHRU_RESP, response);
        }

        public Task<byte[]> GetPassthruSeedsFromLock()
        {
            return Protocol.Inquire(HaraldLockProtocolCommand.PDU_PASSTHRU_OFFLINE_REQ);
        }

        public Task Logout()
        {
            return Protocol.Inquire(HaraldLockProtocolCommand.PDU_LOGOUT);
        }
    }
}
