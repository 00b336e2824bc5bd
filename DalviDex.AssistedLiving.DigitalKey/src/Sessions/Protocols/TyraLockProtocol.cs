/*
 * Implements a framed request/response protocol over a session transport. Each outgoing packet
 * carries a command byte, a little-endian total length, three challenge-response bytes, the
 * payload and a CRC16. ReceivedTransportData reassembles incoming chunks and validates length and
 * CRC. It then wakes the waiting request, raises OnReceivedAsync for unsolicited device packets,
 * or passes device requests to OnReceivedRequest. Requests are serialized by WriteMutex and held
 * back while a device request awaits Respond. State, LastRequestedCommand, ResponsePayload and
 * ResponseException are shared between the writer and the receive path and describe the single
 * outstanding request.
 */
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
	class TyraLockProtocol : AbstractTransportProtocol
	{
		const string DEBUG_TAG = "TyraLockProtocol";
		const int DEFAULT_TIMEOUT_SECONDS = 5;
		const int MAX_RESPONSE_BUFFER_SIZE = 256;

		/// <summary>
		/// Holds bytes 3 to 5 of the most recently received valid packet. It stays empty until the
		/// first one arrives, so the first outgoing packet uses random bytes.
		/// </summary>
		byte[] LastReceivedChallenge = new byte[0];
		TyraLockProtocolState State = TyraLockProtocolState.IDLE;
		TyraLockProtocolCommand LastRequestedCommand = 0x0;
		byte[] ResponsePayload = new byte[0];
		Exception ResponseException = null;

		/// <summary>
		/// Reassembly buffer for one incoming packet. ResponseBufferLength counts the valid bytes
		/// and is reset to 0 after every packet or framing error.
		/// </summary>
		readonly byte[] ResponseBuffer = new byte[MAX_RESPONSE_BUFFER_SIZE];
		int ResponseBufferLength = 0;

		readonly SemaphoreSlim WriteMutex = new SemaphoreSlim(1);
		/// <summary>
		/// Set by the receive path once the reply to the pending request has been processed, and
		/// waited on by WritePacket. Being auto-reset, one Set releases one wait.
		/// </summary>
		readonly AutoResetEvent OutgoingRequestReceivedResponse = new AutoResetEvent(false);
		/// <summary>
		/// Starts signalled so requests pass. It is reset when a device request is handed to
		/// OnReceivedRequest and set again by Respond.
		/// </summary>
		readonly ManualResetEvent WaitingForResponseOnIncomingRequest = new ManualResetEvent(true);

		public event EventHandler<TyraLockProtocolReceivedAsyncEventArgs> OnReceivedAsync;
		public event EventHandler<TyraLockProtocolReceivedRequestEventArgs> OnReceivedRequest;

		public TyraLockProtocol(AbstractSessionTransport transport): base(transport) { }

		public override void Dispose()
		{
			base.Dispose();

			OnReceivedRequest = null;
			OnReceivedAsync = null;
		}

		public Task<byte[]> Request(TyraLockProtocolCommand command)
		{
			return Request(command, DEFAULT_TIMEOUT_SECONDS);
		}

		public Task<byte[]> Request(TyraLockProtocolCommand command, int timeoutSeconds)
		{
			return Request(command, new byte[0], timeoutSeconds);
		}

		public Task<byte[]> Request(TyraLockProtocolCommand command, byte[] payload)
		{
			return Request(command, payload, DEFAULT_TIMEOUT_SECONDS);
		}

		public async Task<byte[]> Request(TyraLockProtocolCommand command, byte[] payload, int timeoutSeconds)
		{
			Logger.Debug(DEBUG_TAG, "Await (and possibly block) for any ongoing response to be sent");

			// this shall suspend the caller until any ongoing responses have been sent
			var inbounsOutboundCleared = await Task.Run(() => WaitingForResponseOnIncomingRequest.WaitOne(TimeSpan.FromSeconds(timeoutSeconds)));

			if (!inbounsOutboundCleared)
				throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothCommandTimeout, "Timeout waiting for response to incoming request");

			Logger.Debug(DEBUG_TAG, "Wait done - proceed with sending our request");

			return await WritePacket(TyraLockProtocolType.REQUEST, command, payload, timeoutSeconds);
		}

		public async Task Respond(TyraLockProtocolCommand command, TyraLockProtocolErrorCode errorCode)
		{
			await Respond(command, errorCode, new byte[0]);
		}

		public async Task Respond(TyraLockProtocolCommand command, TyraLockProtocolErrorCode errorCode, byte[] payload)
		{
			// The response body is one status byte followed by the optional payload; for example,
			// a 4-byte payload gives a 5-byte body.
			int packetLength = 1;

			if (payload.Length > 0)
				packetLength += payload.Length;

			var packet = new MemoryStream(packetLength);

			packet.WriteByte((byte)errorCode);

			if (payload.Length > 0)
				packet.Write(payload, 0, payload.Length);

			try
			{
				await WritePacket(TyraLockProtocolType.RESPONSE, command, packet.ToArray(), DEFAULT_TIMEOUT_SECONDS);
			}
			finally
			{
				// The gate is reopened even when the write throws, so a failed Respond does not
				// leave outgoing requests blocked until their timeout.
				Logger.Debug(DEBUG_TAG, "Release (any) blocked requests");

				// responded to incoming request, resume any blocked outgoing requests
				WaitingForResponseOnIncomingRequest.Set();
			}
		}

		private Task<byte[]> WritePacket(TyraLockProtocolType type, TyraLockProtocolCommand command, byte[] payload, int timeoutSeconds)
		{
			var challengeResponse = new byte[3];

            // With a stored challenge, each of its three bytes is XORed with a fixed constant and
            // echoed back. Before any packet has been received, three random bytes are sent
            // instead.
            if (LastReceivedChallenge.Length == 3)
            {
                Logger.Debug(DEBUG_TAG, "Using previously received challenge!");
                LastReceivedChallenge.CopyTo(challengeResponse, 0);
                challengeResponse[0] ^= 0x9;
                challengeResponse[1] ^= 0x5;
                challengeResponse[2] ^= 0x8;
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "Responding with random content");

                SecureRandom.GetBytes(challengeResponse);
            }

			return WritePacket(type, command, payload, challengeResponse, timeoutSeconds);
		}

		private async Task<byte[]> WritePacket(TyraLockProtocolType type, TyraLockProtocolCommand command, byte[] payload, byte[] challengeResponse, int timeoutSeconds)
		{
			Logger.Debug(DEBUG_TAG, $"Write packet (type: {type}) with command: {command}, timeout: {timeoutSeconds}s");

			// Only one packet is in flight at a time. Failing to get the mutex within the timeout
			// is reported as a command timeout carrying the command number.
			var acquired = await WriteMutex.WaitAsync(TimeSpan.FromSeconds(timeoutSeconds));

			if (!acquired)
				throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothCommandTimeout, (int)command);

			byte[] PACKET_HEADER = new byte[6];

			PACKET_HEADER[0] = (byte)command;

			// header plus trailing CRC
			var packetLength = PACKET_HEADER.Length + 2;

			packetLength += payload.Length;

			// Total length includes header, payload and CRC and is stored little-endian. A 3-byte
			// payload gives 6 + 3 + 2 = 11, so bytes 0x0B, 0x00; a 300-byte payload gives 308, so
			// bytes 52 and 1.
			PACKET_HEADER[1] = (byte)(packetLength % 256);
			PACKET_HEADER[2] = (byte)(packetLength / 256);

			Array.Copy(challengeResponse, 0, PACKET_HEADER, 3, challengeResponse.Length);

			var packet = new MemoryStream(packetLength);

			packet.Write(PACKET_HEADER, 0, PACKET_HEADER.Length);

			if (payload.Length > 0)
			{
				packet.Write(payload, 0, payload.Length);

			}

			// The CRC covers header and payload only and is appended low byte first, matching how
			// ReceivedTransportData reads it.
			var crc = ByteHelper.CalculateCRC16(packet.ToArray(), (int)packet.Length);

			packet.WriteByte((byte)(crc & 0xff)); // CRC LSB
			packet.WriteByte((byte)((crc & 0xff00) >> 8)); // CRC MSB

			if (type == TyraLockProtocolType.REQUEST)
			{
				// Request state is reset before writing, so a reply that arrives while
				// Transport.Write is still running finds LastRequestedCommand set and is matched.
				// Responses leave request state untouched.
				LastRequestedCommand = command;
				ResponseException = null;
				ResponseBufferLength = 0;
				OutgoingRequestReceivedResponse.Reset();
				State = TyraLockProtocolState.PENDING_RESPONSE;
			}

			var success = await Transport.Write(packet.ToArray());

			if (!success)
			{
				Logger.Warn(DEBUG_TAG, $"Failed writing command {command} to transport!");

				// The connection check tells a dropped link apart from a plain write error. Either
				// way State becomes FAILED, so the wait below is skipped.
				if (!Transport.Connected)
				{
					ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionLost, (int)command);
				}
				else
				{
					ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothWriteFailed, (int)command);
				}

				State = TyraLockProtocolState.FAILED;
			}
			else
			{
				Logger.Debug(DEBUG_TAG, "Packet written successfully");
			}

			// If the reply was processed before this check, State is already SUCCESS or FAILED and
			// the event is already set. The else branch resets it so the stale signal cannot end
			// the next request's wait early.
			if (State == TyraLockProtocolState.PENDING_RESPONSE)
			{
				var timedout = await Task.Run(() => !OutgoingRequestReceivedResponse.WaitOne(TimeSpan.FromSeconds(timeoutSeconds)));

				if (timedout)
				{
					Logger.Warn(DEBUG_TAG, $"Inquiry of command {command} timed out!");

					if (Transport.Connected)
					{
						ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothCommandTimeout, (int)command, $"Inquiry of command {command} timed out!");
					}
					else
					{
						ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionLost, (int)command);
					}

					State = TyraLockProtocolState.TIMEOUT;
				}

				Logger.Debug(DEBUG_TAG, "Wait is over -- command is either finished or timedout");
			}
			else
			{
				Logger.Debug(DEBUG_TAG, "Response wasnt pending, probably already arrived");

				OutgoingRequestReceivedResponse.Reset();
			}

			// Responses raise only write failures. Requests also raise errors recorded by the
			// receive path or by the timeout above.
			var error = (type == TyraLockProtocolType.REQUEST || !success) ? ResponseException : null;
			var response = new byte[0];

			if (State == TyraLockProtocolState.SUCCESS)
			{
				response = ResponsePayload;
			}
			else if (error == null && type == TyraLockProtocolType.REQUEST)
			{
				// A request that ended neither in success nor with a recorded exception still
				// fails, with a generic error naming the state.
				error = new SharedCoreException(SharedCoreErrorCode.DigitalKeyInteractionFailed, (int)command, $"Inquire failed for unknown reason. Current State: {State}");
			}

			// The mutex is released before throwing, so a failed request on this path does not
			// block later packets.
			WriteMutex.Release();

			if (error != null)
				throw error;

			return response;
		}

		protected override void ReceivedTransportData(byte[] data)
		{
			int bytesLen = data.Length;

			Logger.Debug(DEBUG_TAG, $"Received {bytesLen} bytes");

			// A chunk that would fill the buffer discards everything collected, including that
			// chunk, and waits for a fresh packet start.
			if (ResponseBufferLength + bytesLen >= MAX_RESPONSE_BUFFER_SIZE)
			{
				Logger.Warn(DEBUG_TAG, $"Buffer flooded! This should *NOT* happen!");

				ResponseBufferLength = 0;

				return;
			}

			System.Buffer.BlockCopy(data, 0, ResponseBuffer, ResponseBufferLength, bytesLen);
			ResponseBufferLength += bytesLen;

			Logger.Debug(DEBUG_TAG, $"Data so far received: {ByteHelper.ByteArrayToString(ResponseBuffer, ResponseBufferLength).MaskWithStars()}");

			// Chunks can split a packet anywhere, so each arrival returns early until the 6-byte
			// header, and then the whole declared length, are present.
			if (ResponseBufferLength < 6)
			{
				Logger.Debug(DEBUG_TAG, $"Not a full header");

				return;
			}

			// Length is little-endian in bytes 1 and 2 and counts header, payload and CRC.
			// Anything below 8 cannot be a packet and clears the buffer.
			int packetLength = ResponseBuffer[1] + (ResponseBuffer[2] << 8);

			Logger.Debug(DEBUG_TAG, $"Packet length extracted: {packetLength} bytes, including header length");

			// header plus trailing CRC is the smallest possible packet
			if (packetLength < 6 + 2)
			{
				Logger.Warn(DEBUG_TAG, $"Invalid packet length: {packetLength} - dumping/resetting response-buffer");

				ResponseBufferLength = 0;

				return;
			}

			if (ResponseBufferLength < packetLength)
			{
				Logger.Debug(DEBUG_TAG, $"Not a full packet (only {ResponseBufferLength} bytes)");

				return;
			}

			Logger.Debug(DEBUG_TAG, $"Full packet received; {ByteHelper.ByteArrayToString(ResponseBuffer, ResponseBufferLength).MaskWithStars()}");

			if (ResponseBufferLength < 6 + 2)
			{
				Logger.Warn(DEBUG_TAG, $"Packet is invalid - too small. Length: {ResponseBufferLength}");

				return;
			}

			// Bytes past the declared length, if the same chunk carried them, are ignored here and
			// discarded when the buffer is reset.
			int receivedCRC = ResponseBuffer[packetLength - 2] + (ResponseBuffer[packetLength - 1] << 8);
			int calculatedCRC = ByteHelper.CalculateCRC16(ResponseBuffer, packetLength - 2);

			if (receivedCRC != calculatedCRC)
			{
				Logger.Warn(DEBUG_TAG, $"Reference CRC: {calculatedCRC}, received CRC: {receivedCRC}");
				Logger.Warn(DEBUG_TAG, $"Invalid checksum - dumping/resetting response-buffer");

				ResponseBufferLength = 0;

				return;
			}

			Logger.Debug(DEBUG_TAG, $"Reference CRC: {calculatedCRC}, received CRC: {receivedCRC}");

			/// 0				= command
			/// 1 & 2		= size
			/// 3 & 4 & 5	= challenge response sniffed out

			var respCmd = ResponseBuffer[0];
			// The top bit of the command byte marks packets the device sends on its own
			// initiative; the low seven bits are the command.
			var cmd = (TyraLockProtocolCommand)(respCmd & 0x7f);
			var isUpstream = (respCmd & 0x80) == 0x80;

			Logger.Debug(DEBUG_TAG, $"Extracted command; {cmd}");
			Logger.Debug(DEBUG_TAG, $"Extracted isUpstream; {isUpstream}");

			Logger.Debug(DEBUG_TAG, "Full packet IS available in responseBuffer");

			// This challenge is echoed, transformed, in the next outgoing packet.
			LastReceivedChallenge = new byte[3];

			System.Buffer.BlockCopy(ResponseBuffer, 3, LastReceivedChallenge, 0, 3);

			bool isResponse = true;

			if (isUpstream)
			{
				// Only these two upstream commands are device requests; every other packet is
				// treated as a response with a status byte.
				if (cmd == TyraLockProtocolCommand.CMD_B3FOTA_REQUEST_DATA ||
					cmd == TyraLockProtocolCommand.CMD_B3FOTA_TRANSFER_COMPLETE)
				{
					isResponse = false;
				}
			}

			// Payload length excludes the 6-byte header and 2-byte CRC. A packet of length 12 has
			// 4 such bytes, which for a response are one status byte at offset 6 and 3 payload
			// bytes from offset 7.
			var availableResponsePayloadLength = packetLength - 6 - 2;

			Logger.Debug(DEBUG_TAG, $"Raw packet payload length: {availableResponsePayloadLength}");

			ResponsePayload = new byte[0];

			var errorCode = TyraLockProtocolErrorCode.CMD_ERROR_NO_ERROR;

			if (isResponse)
			{
				Logger.Debug(DEBUG_TAG, "Process as a response!");

				if (availableResponsePayloadLength < 1)
				{
					Logger.Warn(DEBUG_TAG, $"Response packet is missing status code - dumping/resetting response-buffer");

					ResponseBufferLength = 0;

					return;
				}

				availableResponsePayloadLength -= 1;

				errorCode = (TyraLockProtocolErrorCode)ResponseBuffer[6];

				Logger.Debug(DEBUG_TAG, $"Response status code: {errorCode}");

				if (availableResponsePayloadLength > 0)
				{
					ResponsePayload = new byte[availableResponsePayloadLength];

					// discard command, challenge response and length
					System.Buffer.BlockCopy(ResponseBuffer, 7, ResponsePayload, 0, availableResponsePayloadLength);
				}
			}
			else
			{
				Logger.Debug(DEBUG_TAG, "Process as a request!");

				// Device requests have no status byte, so their payload starts right after the
				// header and errorCode stays NO_ERROR.
				if (availableResponsePayloadLength > 0)
				{
					ResponsePayload = new byte[availableResponsePayloadLength];

					// discard command, challenge response and length
					System.Buffer.BlockCopy(ResponseBuffer, 6, ResponsePayload, 0, availableResponsePayloadLength);
				}
			}

			if (isUpstream)
			{
				Logger.Debug(DEBUG_TAG, $"Upstream packet received for command: {cmd} StatusCode: {errorCode} PayLoad: {ByteHelper.ByteArrayToString(ResponsePayload).MaskWithStars()}");

				if (!isResponse)
				{
					// Without a subscriber the request is dropped and the outgoing gate stays
					// open. With one, outgoing requests wait until Respond is called.
					if (null != OnReceivedRequest)
					{
						Logger.Debug(DEBUG_TAG, $"Prepare to deal with incoming request...");

						// block any outgoing requests until we've handled and response to this incoming one
						Logger.Debug(DEBUG_TAG, $"Enable block/wait on outgoing requests until we've received our response.P");
						WaitingForResponseOnIncomingRequest.Reset();

						OnReceivedRequest(this, new TyraLockProtocolReceivedRequestEventArgs()
						{
							Command = cmd,
							Payload = ResponsePayload
						});
					}
				}
				else
				{
					// Upstream packets that are not requests are unsolicited notifications and
					// never complete a pending request.
					OnReceivedAsync?.Invoke(this, new TyraLockProtocolReceivedAsyncEventArgs()
					{
						Command = cmd,
						ErrorCode = errorCode,
						Payload = ResponsePayload
					});
				}

				ResponseBufferLength = 0;

				return;
			}

			Logger.Debug(DEBUG_TAG, "Not upstream!");

			// A reply for a different command, or one arriving when no request is pending
			// (LastRequestedCommand is 0), is discarded, and the waiting request keeps waiting
			// until its timeout.
			if (cmd != LastRequestedCommand)
			{
				Logger.Warn(DEBUG_TAG, $"Opps -- does not match sent last command -- ignore response! Command Requested: {LastRequestedCommand} ; Command Received: {cmd}");

				ResponseBufferLength = 0;

				return;
			}

			Logger.Debug(DEBUG_TAG, $"Matches last sent request -- great!");

			// The status byte decides the outcome. Specific codes map to distinct exceptions,
			// which WritePacket throws after being woken.
			if (errorCode == TyraLockProtocolErrorCode.CMD_ERROR_NO_ERROR)
			{
				State = TyraLockProtocolState.SUCCESS;
			}
			else
			{
				State = TyraLockProtocolState.FAILED;

				Logger.Warn(DEBUG_TAG, $"Inquiry failed for Command {cmd} Packet status code: {errorCode}");

				if (errorCode == TyraLockProtocolErrorCode.CMD_ERROR_INVALID_CMD)
				{
					ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothInvalidCommand, (int)cmd);
				}
				else if (errorCode == TyraLockProtocolErrorCode.CMD_ERROR_NOT_SUPPORTED)
				{
					ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothCommandNotSupported, (int)cmd);
				}
				else
				{
					ResponseException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothReadFailed, (int)cmd);
				}
			}

			Logger.Debug(DEBUG_TAG, $"SET LAST CMD TO 0!!");

			// Clearing the command makes a repeated reply fail the match above instead of
			// overwriting the result.
			LastRequestedCommand = 0x0;

			ResponseBufferLength = 0;

			OutgoingRequestReceivedResponse.Set();
		}
	}
}
