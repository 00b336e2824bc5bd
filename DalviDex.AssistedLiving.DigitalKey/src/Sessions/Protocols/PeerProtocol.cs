using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal class PeerProtocolReceivedRequestEventArgs : EventArgs
    {
        public PeerProtocolRequest Request { get; set; }
        public byte[] Payload { get; set; } = new byte[0];
    }

    internal class PeerProtocol : AbstractTransportProtocol
    {

        #region Fields

        private const string DEBUG_TAG = "PeerProtocol";
        private const int DEFAULT_TIMEOUT_SECONDS = 5;
        private const int MAX_RESPONSE_BUFFER_SIZE = 256;

        private PeerProtocolState State;
        private PeerProtocolRequest LastSentRequest;
        private byte[] ResponsePayload;
        private Exception ResponseException;
        private readonly byte[] ResponseBuffer;
        private int ResponseBufferLength;
        private readonly AutoResetEvent RequestResponseReceived = new AutoResetEvent(false);

        #endregion



        #region Initialization

        public PeerProtocol(AbstractSessionTransport transport) : base(transport)
        {
            State = PeerProtocolState.IDLE;

            LastSentRequest = 0x00;
            ResponseException = null;

            ResponsePayload = new byte[0];

            ResponseBuffer = new byte[MAX_RESPONSE_BUFFER_SIZE];
            ResponseBufferLength = 0;
        }

        public override void Dispose()
        {
            base.Dispose();

            ReceivedRequest = null;
        }

        #endregion



        #region Public method overloads

        public Task<byte[]> Request(PeerProtocolRequest request)
        {
            return this.Request(request, DEFAULT_TIMEOUT_SECONDS);
        }

        public Task<byte[]> Request(PeerProtocolRequest request, int timeoutSeconds)
        {
            return this.Request(request, new byte[0], timeoutSeconds);
        }

        public Task<byte[]> Request(PeerProtocolRequest request, byte[] payload)
        {
            return this.Request(request, payload, DEFAULT_TIMEOUT_SECONDS);
        }

        public async Task<byte[]> Request(PeerProtocolRequest request, byte[] payload, int timeoutSeconds)
        {
            Logger.Debug(DEBUG_TAG, "Request: " + request.ToString() + ", payload: " + payload?.ToString());

            // Foolproof -- not good if two requests are running
            if (State == PeerProtocolState.REQUEST_PENDING)
            {
                throw new ArgumentException("Already pending on a request");
            }

            // Create packet
            byte[] packet = CreateProtocolPacket(request, PeerProtocolType.REQUEST, PeerProtocolStatus.IGNORE, payload);

            // Reset response buffer and any stale response signal
            ResponseBufferLength = 0;
            RequestResponseReceived.Reset();

            // Store last sent request and clear last response exception
            LastSentRequest = request;
            ResponseException = null;

            // Start request
            State = PeerProtocolState.REQUEST_PENDING;

            // Write request to transport
            bool success = await Transport.Write(packet);
            if (!success)
            {
                State = PeerProtocolState.IDLE;
                LastSentRequest = 0x00;
                if (!Transport.Connected)
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionLost, (int)request, "Peer protocol failed writing to transport");
                }
                else
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothWriteFailed, (int)request, "Peer protocol failed writing to transport");
                }
            }

            // Wait until response received or timed out
            bool isTimedOut = await Task.Run(() => !RequestResponseReceived.WaitOne(TimeSpan.FromSeconds(timeoutSeconds)));
            if (isTimedOut)
            {
                Logger.Debug(DEBUG_TAG, "Request " + request.ToString() + " timed out!");
                LastSentRequest = 0x00;
                if (Transport.Connected)
                {
                    ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothCommandTimeout, (int)request, string.Format("Inquiry of request {0} timed out!", request));
                }
                else
                {
                    ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionLost, (int)request, string.Format("Inquiry of request {0} timed out!", request));
                }
                State = PeerProtocolState.REQUEST_TIMEOUT;
            }

            // Retrun result if state is OK... or throw if something went wrong...
            Logger.Debug(DEBUG_TAG, "Wait is over -- request is either finished or timedout");
            if (State == PeerProtocolState.REQUEST_SUCCSESSFUL)
            {
                return ResponsePayload;
            }

            // Set last exception in case something unknown went wrong... ;-)
            if (ResponseException == null)
            {
                ResponseException = new SharedCoreException(SharedCoreErrorCode.NOT_IMPLEMENTED, (int)request, "Request failed for unknown reason");
            }

            // Throw last known exception
            throw ResponseException;
        }
        public async Task Respond(PeerProtocolRequest request, PeerProtocolStatus status)
        {
            await Respond(request, status, new byte[0]);
        }

        public async Task Respond(PeerProtocolRequest request, PeerProtocolStatus status, byte[] payload)
        {
            Logger.Debug(DEBUG_TAG, "Respond to request: " + request.ToString() + " with status: " + status.ToString() + ", payload: " + payload?.ToString());

            // Check foolproof
            if (status == PeerProtocolStatus.IGNORE)
            {
                throw new ArgumentException("Invalid response status!");
            }

            // Create packet
            byte[] packet = CreateProtocolPacket(request, PeerProtocolType.RESPONSE, status, payload);

            // Write request to transport
            bool success = await Transport.Write(packet);
            if (!success)
            {
                if (!Transport.Connected)
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionLost, (int)request, "Failed writing response to transport");
                }
                else
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothWriteFailed, (int)request);
                }
            }
        }

        #endregion



        #region Helpers

        public event EventHandler<PeerProtocolReceivedRequestEventArgs> ReceivedRequest;


        private byte[] CreateProtocolPacket(PeerProtocolRequest request, PeerProtocolType type, PeerProtocolStatus status, byte[] payload)
        {
            // Calculate packet length (4 bytes header, 2 bytes CRC)
            int packetLength = 6;
            packetLength += payload.Length;
            if (status != PeerProtocolStatus.IGNORE) packetLength += 1;

            // Crete packet instance
            MemoryStream packet = new MemoryStream(packetLength);

            // Write packet header
            packet.WriteByte((byte)request);
            packet.WriteByte((byte)type);
            packet.WriteByte((byte)(packetLength & 0xFF));
            packet.WriteByte((byte)((packetLength & 0xFF00) >> 8));

            // Pad status if set
            if (status != PeerProtocolStatus.IGNORE)
            {
                packet.WriteByte((byte)status);
            }

            // Pad request/response payload (may contain any data)
            if (payload.Length > 0)
            {
                packet.Write(payload, 0, payload.Length);
            }

            // Calculate CRC and set terminating CRC bytes
            int crc = ByteHelper.CalculateCRC16(packet.ToArray(), (int)packet.Length);
            packet.WriteByte((byte)(crc & 0xFF));
            packet.WriteByte((byte)((crc & 0xFF00) >> 8));

            // Return final packet
            return packet.ToArray();
        }

        private void ProcessReceivedRequest(PeerProtocolRequest request, byte[] payload)
        {
            ReceivedRequest?.Invoke(this, new PeerProtocolReceivedRequestEventArgs() { Request = request, Payload=payload });

            ResponseBufferLength = 0;
        }

        private void ProcessReceivedResponse(PeerProtocolRequest request, PeerProtocolStatus status)
        {
            // Process response
            Logger.Debug(DEBUG_TAG, "Processing response...");

            // Check if received a response from a request we have sent
            if (request != LastSentRequest)
            {
                Logger.Warn(DEBUG_TAG, "Opps -- does not match sent last request -- ignore response!");
                ResponseBufferLength = 0;
                return;
            }
            Logger.Debug(DEBUG_TAG, "Matches last sent request -- great!");

            // Wait... everything is true... request, type and status... everything is OK...
            if (status == PeerProtocolStatus.SUCCESS)
            {
                State = PeerProtocolState.REQUEST_SUCCSESSFUL;
            }
            else
            {
                State = PeerProtocolState.REQUEST_FAILED;

                Logger.Warn(DEBUG_TAG, string.Format("Request failed for {0}, resulting in status: {1}", LastSentRequest, status));
                ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothReadFailed, (int)LastSentRequest);
            }

            // Clear last request and response buffer
            LastSentRequest = 0x00;
            ResponseBufferLength = 0;

            // Indicate to request caller that we have a result
            RequestResponseReceived.Set();
        }
        protected override void ReceivedTransportData(byte[] data)
        {
            // Get length of received data
            int receivedLength = data.Length;
            Logger.Debug(DEBUG_TAG, "Received " + receivedLength + " bytes");

            // Check if there is enought room to buffer received data,
            // (flooded/broken packet might exceed maximum buffer size)
            if (ResponseBufferLength + receivedLength >= MAX_RESPONSE_BUFFER_SIZE)
            {
                Logger.Warn(DEBUG_TAG, "Buffer flooded! This should *NOT* happen!");
                ResponseBufferLength = 0;
                return;
            }

            // Buffer received data first of all...
            Buffer.BlockCopy(data, 0, ResponseBuffer, ResponseBufferLength, receivedLength);
            ResponseBufferLength += receivedLength;
            Logger.Debug(DEBUG_TAG, "Data so far received: " + ByteHelper.ByteArrayToString(ResponseBuffer, ResponseBufferLength).MaskWithStars());

            // Check if we have already received a full header
            if (ResponseBufferLength < 4)
            {
                Logger.Debug(DEBUG_TAG, "Not a full header");
                return;
            }

            // Extract packet length
            int packetLength = ResponseBuffer[2] + (ResponseBuffer[3] << 8);
            Logger.Debug(DEBUG_TAG, "Packet length extracted: " + packetLength + " bytes, including header length");

            // Check if we have already received the full packet
            if (ResponseBufferLength < packetLength)
            {
                Logger.Debug(DEBUG_TAG, "Not a full packet (only " + ResponseBufferLength + " bytes)");
                return;
            }

            // Comlete packet is now available in buffer -- right...? ;-)
            Logger.Debug(DEBUG_TAG, "Full packet received; " + ByteHelper.ByteArrayToString(ResponseBuffer, ResponseBufferLength).MaskWithStars());

            // Check total length first of all
            if (packetLength < 6)
            {
                // Flush broken response buffer...
                Logger.Warn(DEBUG_TAG, "Packet is invalid - too small - dumping/resetting response-buffer");
                ResponseBufferLength = 0;
                return;
            }

            // Extract CRC from end of packet
            int receivedCRC = ResponseBuffer[packetLength - 2] + (ResponseBuffer[packetLength - 1] << 8);

            // Calculate CRC of the packet without the trailing two CRC bytes
            int referenceCRC = ByteHelper.CalculateCRC16(ResponseBuffer, packetLength - 2);
            Logger.Debug(DEBUG_TAG, "Reference CRC: " + referenceCRC + ", received CRC: " + receivedCRC);

            // Check received CRC against calculated reference CRC
            if (receivedCRC != referenceCRC)
            {
                Logger.Warn(DEBUG_TAG, "Invalid checksum - dumping/resetting response-buffer");
                ResponseBufferLength = 0;
                return;
            }

            // Extract request/response type...
            PeerProtocolRequest request = (PeerProtocolRequest)ResponseBuffer[0];
            PeerProtocolType type = (PeerProtocolType)ResponseBuffer[1];
            Logger.Debug(DEBUG_TAG, "Recevied request/response: " + request.ToString() + ", type: " + type.ToString());

            // Get payload data length
            int payloadLength = packetLength - 6;
            Logger.Debug(DEBUG_TAG, "Payload length: " + payloadLength);

            ResponsePayload = new byte[0];

            // Check if response payload available
            if (payloadLength > 0)
            {
                // Extract packet payload to PeerProtocol instance
                ResponsePayload = new byte[payloadLength];
                Buffer.BlockCopy(ResponseBuffer, 4, ResponsePayload, 0, payloadLength);
            }

            // Wait... everything is true... request, checksum and response type
            // ... continue processing depending on type
            switch (type)
            {
                case PeerProtocolType.REQUEST:
                    Logger.Debug(DEBUG_TAG, "It's a request!");
                    ProcessReceivedRequest(request, ResponsePayload);
                    break;

                case PeerProtocolType.RESPONSE:
                    Logger.Debug(DEBUG_TAG, "It's a response!");
                    if (payloadLength < 1)
                    {
                        // Flush broken response buffer...
                        Logger.Warn(DEBUG_TAG, "Missing status payload for response - dumping/resetting response-buffer");
                        ResponseBufferLength = 0;
                        return;
                    }

                    // Extract status code from first byte of response payload
                    PeerProtocolStatus status = (PeerProtocolStatus)ResponsePayload[0];
                    Logger.Debug(DEBUG_TAG, "Response status: " + status.ToString());

                    // Update payload...
                    byte[] newResponsePayload = new byte[ResponsePayload.Length - 1];
                    Buffer.BlockCopy(ResponsePayload, 1, newResponsePayload, 0, newResponsePayload.Length);
                    ResponsePayload = newResponsePayload;

                    ProcessReceivedResponse(request, status);
                    break;

                default:
                    Logger.Debug(DEBUG_TAG, "Ignored recevied data/type...");
                    ResponseBufferLength = 0;
                    break;
            }
        }

        #endregion
    }
}
