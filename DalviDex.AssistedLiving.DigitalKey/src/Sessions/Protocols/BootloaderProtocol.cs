/*
 * Runs one request/response exchange at a time with a bootloader over a session transport. Inquire
 * builds a packet, arms shared state (expected length, wait handle, State), writes the packet and
 * blocks on a thread-pool wait. ReceivedTransportData, called from the transport's data event,
 * collects incoming chunks until at least the expected number of bytes has arrived and then
 * signals the wait handle. If the timeout expires first, Inquire records a timeout instead.
 * Inquire then returns the stored payload or throws the stored exception.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal class BootloaderProtocol : AbstractTransportProtocol
    {
        #region Constants

        private const string DEBUG_TAG = "BootloaderProtocol";

        /// <summary>
        /// Timeout in seconds used by the Inquire overloads that take no timeout.
        /// </summary>
        private const int DEFAULT_TIMEOUT_SECONDS = 5;

        /// <summary>
        /// Capacity of ResponseBuffer. A chunk that would bring the accumulated length to this
        /// value or beyond is dropped whole.
        /// </summary>
        private const int MAX_RESPONSE_BUFFER_SIZE = 256;

        #endregion Constants

        /// <summary>
        /// Fresh copy of the bytes accumulated for the last successful inquiry, which Inquire
        /// returns.
        /// </summary>
        private byte[] ResponsePayload = new byte[0];

        private Exception ResponseException = null;

        /// <summary>
        /// Signalled by ReceivedTransportData when a full response has been assembled. Inquire
        /// resets it before writing, so a stale signal cannot end the next wait early.
        /// </summary>
        private readonly AutoResetEvent InquireResponseReceived = new AutoResetEvent(false);

        private readonly byte[] ResponseBuffer;

        private int ResponseBufferLength;

        private BootloaderProtocolState State;

        /// <summary>
        /// Zero means no response is awaited. Data that arrives while the value is zero passes the
        /// length test and is then discarded.
        /// </summary>
        private int ExpectedResponseLength;

        #region Constructors

        internal BootloaderProtocol(AbstractSessionTransport transport)
            : base(transport)
        {
            State = BootloaderProtocolState.IDLE;
            ResponseBuffer = new byte[MAX_RESPONSE_BUFFER_SIZE];
            ResponseBufferLength = 0;
            ExpectedResponseLength = 0;
        }

        #endregion Constructors

        #region Methods

        #region Inquire

        public Task<byte[]> Inquire(BootloaderProtocolCommand command, int expectedNbrOfResponseBytes)
        {
            return Inquire(command, expectedNbrOfResponseBytes, DEFAULT_TIMEOUT_SECONDS);
        }

        public Task<byte[]> Inquire(BootloaderProtocolCommand command, int expectedNbrOfResponseBytes, int timeoutSeconds)
        {
            return Inquire(command, new byte[0], expectedNbrOfResponseBytes, timeoutSeconds);
        }

        public Task<byte[]> Inquire(BootloaderProtocolCommand command, byte[] payload, int expectedNbrOfResponseBytes)
        {
            return Inquire(command, payload, expectedNbrOfResponseBytes, DEFAULT_TIMEOUT_SECONDS);
        }

        public async Task<byte[]> Inquire(BootloaderProtocolCommand command, byte[] payload, int expectedNbrOfResponseBytes, int timeoutSeconds)
        {
            Logger.Debug(DEBUG_TAG, "Send command: " + command + ", payload: " + ByteHelper.ByteArrayToString(payload).MaskWithStars());

            // Only one inquiry may wait at a time. A second concurrent call throws rather than
            // share the buffer and the wait handle.
            if (State == BootloaderProtocolState.INQUIRY_PENDING)
            {
                throw new Exception("Already pending on an inquiry");
            }

            // For CMD_SEND the packet is the payload exactly as given. For any other command it is
            // the single command byte, and the payload is ignored; for example, a non-send command
            // with payload {1,2} writes one byte.
            int payloadLength = 1;
            if (command == BootloaderProtocolCommand.CMD_SEND)
            {
                payloadLength = payload.Length;
            }

            var ms = new MemoryStream(payloadLength);

            if (command == BootloaderProtocolCommand.CMD_SEND)
            {
                ms.Write(payload, 0, payload.Length);
            }
            else
            {
                ms.WriteByte((byte)command);
            }

            // The buffer, expected length, exception and event are reset before the write, so a
            // response that arrives during or right after Write is matched to this inquiry.
            ResponseBufferLength = 0;
            ExpectedResponseLength = expectedNbrOfResponseBytes;
            ResponseException = null;
            InquireResponseReceived.Reset();
            State = BootloaderProtocolState.INQUIRY_PENDING;

            bool isWriteSuccessful;
            try
            {
                isWriteSuccessful = await Transport.Write(ms.ToArray());
            }
            catch
            {
                // With the expected length cleared, any late bytes for this failed write are
                // discarded instead of completing an inquiry.
                ExpectedResponseLength = 0;
                State = BootloaderProtocolState.INQUIRY_FAILED;
                throw;
            }
            if (!isWriteSuccessful)
            {
                ExpectedResponseLength = 0;
                State = BootloaderProtocolState.INQUIRY_FAILED;
                throw new Exception("Failed writing packet data to transport");
            }

            var timedOut = await Task.Run(() =>
            {
                Logger.Debug(DEBUG_TAG, $"Waiting for response, using Timeout: {timeoutSeconds}");
                // WaitOne blocks a thread-pool thread rather than the caller and returns false on
                // timeout, which is inverted into timedOut.
                return !InquireResponseReceived.WaitOne(TimeSpan.FromSeconds(timeoutSeconds));
            });

            if (timedOut)
            {
                Logger.Warn(DEBUG_TAG, "Inquiry of command " + command + " timed out!");

                ResponseException = new TimeoutException("Inquiry of command " + command + " timed out!");
                ExpectedResponseLength = 0;
                State = BootloaderProtocolState.INQUIRY_TIMEOUT;
            }

            Logger.Debug(DEBUG_TAG, "Wait is over -- command is either finished or timedout. State: " + State);

            // Only the state set by ReceivedTransportData leads to a payload. A timeout leaves
            // INQUIRY_TIMEOUT and the stored TimeoutException, which is thrown below.
            if (State == BootloaderProtocolState.INQUIRY_SUCCSESSFUL)
            {
                return ResponsePayload;
            }
            else
            {
                if (ResponseException == null)
                {
                    ResponseException = new Exception("Inquire failed for unknown reason");
                }

                throw ResponseException;
            }
        }

        protected override void ReceivedTransportData(byte[] data)
        {
            var dataLength = data.Length;

            Logger.Debug(DEBUG_TAG, "Received " + dataLength + " bytes");

            // Make sure that we don't flood the buffer!
            if (ResponseBufferLength + dataLength >= MAX_RESPONSE_BUFFER_SIZE)
            {
                // The check uses >=, so reaching exactly 256 bytes is refused too. The whole chunk
                // is lost, and a pending Inquire keeps waiting, possibly until it times out.
                Logger.Warn(DEBUG_TAG, "Buffer flooded! This should *NOT* happen!");
                return;
            }

            // Copy to total buffer
            Buffer.BlockCopy(data, 0, ResponseBuffer, ResponseBufferLength, dataLength);
            ResponseBufferLength += dataLength;

            // Partial responses are kept. For example, when 4 bytes are expected and two 2-byte
            // chunks arrive, the first chunk returns here and the second completes the response
            // with length 4.
            if (ResponseBufferLength < ExpectedResponseLength)
            {
                Logger.Warn(DEBUG_TAG, "Not enough data -- we're execting " + ExpectedResponseLength + " bytes in our response...");
                return;
            }

            if (ExpectedResponseLength == 0)
            {
                Logger.Warn(DEBUG_TAG, "Got data but NO data expected, discarding this");
                // The discarded bytes still count in ResponseBufferLength until the next Inquire
                // resets it.
                return;
            }

            // The payload holds everything accumulated, which can exceed the expected length. For
            // example, when 3 bytes are expected, chunks of 2 and 2 give a 4-byte payload.
            ResponsePayload = new byte[ResponseBufferLength];
            Buffer.BlockCopy(ResponseBuffer, 0, ResponsePayload, 0, ResponseBufferLength);
            State = BootloaderProtocolState.INQUIRY_SUCCSESSFUL;
            ResponseBufferLength = 0;
            ExpectedResponseLength = 0;

            // The event is set last, after State and the payload are stored, so the waiting
            // Inquire sees both.
            InquireResponseReceived.Set();
        }

        #endregion Inquire

        #endregion Methods

        /// <summary>
        /// States of the single in-flight inquiry. Only INQUIRY_SUCCSESSFUL lets Inquire return a
        /// payload, and INQUIRY_PENDING blocks new inquiries.
        /// </summary>
        internal enum BootloaderProtocolState
        {
            IDLE,
            INQUIRY_PENDING,
            INQUIRY_SUCCSESSFUL,
            INQUIRY_FAILED,
            INQUIRY_TIMEOUT
        }
    }
}
