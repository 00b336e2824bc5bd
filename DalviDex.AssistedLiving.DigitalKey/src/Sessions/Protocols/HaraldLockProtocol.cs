using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal class HaraldLockProtocol : AbstractTransportProtocol
    {

        #region Fields

        private const string DEBUG_TAG = "HaraldLockProtocol";
        private const int DEFAULT_TIMEOUT_SECONDS = 30;
        private const int MAX_RESPONSE_BUFFER_SIZE = 1096;

        private byte[] LastReceivedChallenge;
        private HaraldLockProtocolState State;
        private HaraldLockProtocolCommand LastSentCommand;
        private HaraldLockProtocolCommand LastStatusCode;
        private byte[] ResponsePayload;
        private Exception ResponseException;
        private readonly byte[] ResponseBuffer;
        private int ResponseBufferLength;
        private readonly byte[] SeedBase;
        private readonly ISettingsManager settingsManager;
        private readonly AutoResetEvent InquireResponseReceived = new AutoResetEvent(false);

        #endregion



        #region Initialization

        internal HaraldLockProtocol(AbstractSessionTransport transport, ISettingsManager settings) : base(transport)
        {
            settingsManager = settings;
            LastReceivedChallenge = new byte[0];
            State = HaraldLockProtocolState.IDLE;
            LastSentCommand = 0x00;
            ResponseException = null;
            ResponsePayload = new byte[0];
            ResponseBuffer = new byte[MAX_RESPONSE_BUFFER_SIZE];
            ResponseBufferLength = 0;
            SeedBase = CreateSeedBase();
        }

        #endregion



        #region Public methods

        // State of the protocol instance
        internal HaraldLockProtocolState GetState()
        {
            return State;
        }

        // Returns the last status code
        internal HaraldLockProtocolCommand GetLastStatusCode()
        {
            return LastStatusCode;
        }

        // Inquire a command with an empty payload and the default timeout as well as random content
        public Task<byte[]> Inquire(HaraldLockProtocolCommand command)
        {
            return this.Inquire(command, DEFAULT_TIMEOUT_SECONDS);
        }

        // Inquire a command with an empty payload and a specific timeout as well as random content
        public Task<byte[]> Inquire(HaraldLockProtocolCommand command, int timeoutSeconds)
        {
            return this.Inquire(command, new byte[0], timeoutSeconds);
        }

        // Inquire a command with a payload as well as random content
        public Task<byte[]> Inquire(HaraldLockProtocolCommand command, byte[] payload)
        {
            return this.Inquire(command, payload, DEFAULT_TIMEOUT_SECONDS);
        }

        // Inquire a command with a payload as well as random content and a specific timeout
        public Task<byte[]> Inquire(HaraldLockProtocolCommand command, byte[] payload, int timeoutSeconds)
        {
            // Challenge response data (filled from the last received challenge or with random content)
            byte[] challengeResponse = new byte[4];

            // Challenge is to be responded with the previously received challenge if available
            if (LastReceivedChallenge.Length == 4)
            {
                Logger.Debug(DEBUG_TAG, "Responding with previously received challenge!");

                // Set seed from last received challenge in first place
                SeedBase[8] = LastReceivedChallenge[2];
                SeedBase[9] = LastReceivedChallenge[3];

                // Last received challenge is to be used for the response
                LastReceivedChallenge.CopyTo(challengeResponse, 0);

                // Calculate IP coder
                byte[] coder = IpCoder(SeedBase);

                // All four bytes of the coder form the response
                challengeResponse[0] = coder[0];
                challengeResponse[1] = coder[1];
                challengeResponse[2] = coder[2];
                challengeResponse[3] = coder[3];
            }

            // No challenge received for this connection (just respond with random data)
            // (maybe the challenge returned by the connected lock is broken?)
            else
            {
                Logger.Debug(DEBUG_TAG, "Responding with random content");
                SecureRandom.GetBytes(challengeResponse);
            }

            // Use the inquire method with response
            return this.Inquire(command, payload, challengeResponse, timeoutSeconds);
        }

        // Inquire a command with a payload and a specific challenge response
        public Task<byte[]> Inquire(HaraldLockProtocolCommand command, byte[] payload, byte[] challengeResponse)
        {
            return this.Inquire(command, payload, challengeResponse, DEFAULT_TIMEOUT_SECONDS);
        }

        // Inquire a command with a payload and a specific challenge response and a specific timeout 
        public async Task<byte[]> Inquire(HaraldLockProtocolCommand command, byte[] payload, byte[] challengeResponse, int timeoutSeconds)
        {

            Logger.Debug(DEBUG_TAG, string.Format("Send commande: {0}, payload: {1}, challengeResponse: {2}", command, ByteHelper.ByteArrayToString(payload).MaskWithStars(), ByteHelper.ByteArrayToString(challengeResponse).MaskWithStars()));

            // Foolproof -- not good if two inquiries are running
            if (State == HaraldLockProtocolState.INQUIRY_PENDING)
            {
                throw new ArgumentException("Already pending on an inquiry");
            }

            // Create 8 byte header
            byte[] header = new byte[8];
            header[0] = (byte)command;

            // Calculate packet length
            int packetLength = 8;
            if (payload.Length > 0) packetLength += payload.Length;

            // Set packet length LSB and MSB
            header[1] = (byte)(packetLength % 256);
            header[2] = (byte)(packetLength / 256);

            // Copy challenge
            Array.Copy(challengeResponse, 0, header, 3, challengeResponse.Length);

            // Colculate packet checksum
            int packetChecksum = 0;
            for (int i = 0; i < 7; i++) packetChecksum += header[i];
            header[7] = (byte)packetChecksum;

            // Colculate the complete packet, including header and payload
            MemoryStream packetStream = new MemoryStream(packetLength);
            packetStream.Write(header, 0, header.Length);
            if (payload.Length > 0) packetStream.Write(payload, 0, payload.Length);

            // Reset response buffer
            ResponseBufferLength = 0;

            // Store last sent command and clear last response exception
            Logger.Debug(DEBUG_TAG, "SET LAST CMD TO *!!");
            LastSentCommand = command;
            ResponseException = null;

            // Start inquiry
            InquireResponseReceived.Reset();
            State = HaraldLockProtocolState.INQUIRY_PENDING;

            // Write request to transport
            bool success = await Transport.Write(packetStream.ToArray());
            if (!success)
            {
                State = HaraldLockProtocolState.IDLE;
                LastSentCommand = 0x00;
                throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothWriteFailed, (int)command);
            }

            // Wait until response received or timed out
            bool isTimedOut = await Task.Run(() => !InquireResponseReceived.WaitOne(TimeSpan.FromSeconds(timeoutSeconds)));
            if (isTimedOut)
            {
                Logger.Debug(DEBUG_TAG, "Inquiry of command " + command.ToString() + " timed out!");

                if (Transport.Connected)
                {
                    ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothCommandTimeout, (int)command, string.Format("Inquiry of command {0} timed out!", command));
                }
                else
                {
                    ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionLost, (int)command);
                }
                State = HaraldLockProtocolState.INQUIRY_TIMEOUT;
            }

            // Retrun result if state is OK... or throw if something went wrong...
            Logger.Debug(DEBUG_TAG, "Wait is over -- command is either finished or timedout");
            if (State == HaraldLockProtocolState.INQUIRY_SUCCSESSFUL)
            {
                return ResponsePayload;
            }

            // Set last exception in case something unknown went wrong... ;-)
            if (ResponseException == null)
            {
                ResponseException = new SharedCoreException(SharedCoreErrorCode.NOT_IMPLEMENTED, (int)command, "Inquire failed for unknown reason");
            }

            // Throw last known exception
            throw ResponseException;
        }

        #endregion



        #region Processor

        // New data have been received from the transport
        protected override void ReceivedTransportData(byte[] data)
        {
            // Get length of received data
            int receivedLength = data.Length;
            Logger.Debug(DEBUG_TAG, "Received "+ receivedLength + " bytes");

            // Check if there is enought room to buffer received data,
            // (flooded/broken packet might exceed maximum buffer size)
            if (ResponseBufferLength + receivedLength >= MAX_RESPONSE_BUFFER_SIZE)
            {
                Logger.Warn(DEBUG_TAG, "Buffer flooded! This should *NOT* happen!");
                return;
            }

            // Buffer received data first of all...
            Buffer.BlockCopy(data, 0, ResponseBuffer, ResponseBufferLength, receivedLength);
            ResponseBufferLength += receivedLength;
            Logger.Debug(DEBUG_TAG, "Data so far received: " + ByteHelper.ByteArrayToString(ResponseBuffer, ResponseBufferLength).MaskWithStars());

            // Check if we have already received a full header
            if (ResponseBufferLength < 8)
            {
                Logger.Debug(DEBUG_TAG, "Not a full header");
                return;
            }

            // Extract packet length
            int packetLength = ResponseBuffer[1] + (ResponseBuffer[2] << 8);
            Logger.Debug(DEBUG_TAG, "Packet length extracted: " + packetLength + " bytes, including header length");

            // Check if we have already received the full packet
            if (ResponseBufferLength < packetLength)
            {
                Logger.Debug(DEBUG_TAG, "Not a full packet (only " + ResponseBufferLength + " bytes)");
                return;
            }

            // Comlete packet is now available in buffer -- right...? ;-)
            Logger.Debug(DEBUG_TAG, "Full packet received; " + ByteHelper.ByteArrayToString(ResponseBuffer, ResponseBufferLength).MaskWithStars());

            // Check total length first of all (8 bytes header plus command byte)
            if (packetLength < 9)
            {
                Logger.Warn(DEBUG_TAG, "Packet is invalid - too small - dumping/resetting response-buffer");
                ResponseBufferLength = 0;
                return;
            }

            // Calculate CRC for the first 8 bytes of the packet
            int receivedCRC = ResponseBuffer[7];
            int refBytes = 0;
            refBytes += ResponseBuffer[0];
            refBytes += ResponseBuffer[1];
            refBytes += ResponseBuffer[2];
            refBytes += ResponseBuffer[3];
            refBytes += ResponseBuffer[4];
            refBytes += ResponseBuffer[5];
            refBytes += ResponseBuffer[6];
            refBytes %= 256;
            Logger.Debug(DEBUG_TAG, "Reference CRC: " + refBytes + ", received CRC: " + receivedCRC);

            // Check received CRC against calculated reference CRC
            if (receivedCRC != refBytes)
            {
                Logger.Warn(DEBUG_TAG, "Invalid checksum - dumping/resetting response-buffer");
                ResponseBufferLength = 0;
                return;
            }

            // Extract command
            HaraldLockProtocolCommand command = (HaraldLockProtocolCommand)ResponseBuffer[8];
            Logger.Debug(DEBUG_TAG, "Response; Command; " + command.ToString());

            // Seems we have a full and unredundant packet...
            Logger.Debug(DEBUG_TAG, "Full packet IS available in responseBuffer");

            // Extract status
            LastStatusCode = (HaraldLockProtocolCommand)ResponseBuffer[0];
            Logger.Debug(DEBUG_TAG, "Packet status code: " + LastStatusCode.ToString());

            // Extract challenger
            LastReceivedChallenge = new byte[4];
            Buffer.BlockCopy(ResponseBuffer, 3, LastReceivedChallenge, 0, 4);

            // Get payload data length
            int payloadLength = packetLength - 9;
            Logger.Debug(DEBUG_TAG, "Payload length: " + payloadLength);

            ResponsePayload = new byte[0];
            if (payloadLength > 0)
            {
                // Extract payload
                ResponsePayload = new byte[payloadLength];
                Buffer.BlockCopy(ResponseBuffer, 9, ResponsePayload, 0, payloadLength);
            }

            // Check if received a response from a request we have sent
            if (command != LastSentCommand)
            {
                Logger.Warn(DEBUG_TAG, "Opps -- does not match sent last command -- ignore response!");
                ResponseBufferLength = 0;
                return;
            }
            Logger.Debug(DEBUG_TAG, "Matches last sent request -- great!");

            // Wait... everything is true... command, deviceId and checksum...
            // Now let's check whether we are OK...
            if (LastStatusCode == HaraldLockProtocolCommand.PDU_ACK)
            {
                State = HaraldLockProtocolState.INQUIRY_SUCCSESSFUL;
            }
            else
            {
                State = HaraldLockProtocolState.INQUIRY_FAILED;
                Logger.Warn("TyraLockProtocol", string.Format("Inquiry failed for Command {0} Packet status code: {1}", command, LastStatusCode));
                ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothReadFailed, (int)command);
            }

            // Clear last command and response buffer
            Logger.Debug(DEBUG_TAG, "SET LAST CMD TO 0!!");
            LastSentCommand = 0x00;
            ResponseBufferLength = 0;

            // Indicate to inquiry caller that we have a result
            InquireResponseReceived.Set();
        }
        #endregion



        #region Helpers

        private byte[] IpCoder(byte[] inputstr)
        {
            int tmp = 0;

            // IpCoder
            for (int i = 0; i < inputstr.Length; i++)
            {
                // goes throught the array from the base and caclulates the inputstr value
                // The next digit is caclulated based on the last value
                // Different positions of the inputstr character values are weighted.
                // This caclulation makes sure that every number that is set will result in a diffent number for the next digit.
                tmp = inputstr[i] + tmp + inputstr[i] * inputstr[i] * (i + 9) * (i + 7);

            }

            // Puts the 4 digit 'base' to into an array of type byte
            // Return the 4 byte coder
            return BitConverter.GetBytes(tmp);
        }

        // Create seed base (what ever it is...)
        private byte[] CreateSeedBase()
        {
            string bluetoothDeviceAddr = Transport.GetRemoteAddress();
            string bluetoothLockAddr = settingsManager.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress);

            // Check if we found a valid bluetooth device address and session transport target address
            if (bluetoothLockAddr != null && bluetoothDeviceAddr != null)
            {
                // Compose new seed base
                byte[] newSeedBase = new byte[10];

                // Convert hex strings to byte-array
                byte[] lockAddr = ByteHelper.HexStringToByteArray(bluetoothLockAddr);
                byte[] deviceAddr = ByteHelper.HexStringToByteArray(bluetoothDeviceAddr);

                // Set new seedbase accordingly
                newSeedBase[0] = lockAddr[2];
                newSeedBase[1] = lockAddr[3];
                newSeedBase[2] = lockAddr[4];
                newSeedBase[3] = lockAddr[5];
                newSeedBase[4] = deviceAddr[2];
                newSeedBase[5] = deviceAddr[3];
                newSeedBase[6] = deviceAddr[4];
                newSeedBase[7] = deviceAddr[5];
                newSeedBase[8] = 0x00;
                newSeedBase[9] = 0x00;

                // Return new calculated seed base
                return newSeedBase;
            }
            else
            {
                throw new ArgumentException("SeedBase is not created");
            }
        }

        #endregion
    }
}
