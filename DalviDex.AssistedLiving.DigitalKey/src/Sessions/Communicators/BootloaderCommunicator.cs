/*
 * Runs bootloader commands over a caller-supplied transport through BootloaderProtocol and decodes
 * each short reply: a two-byte size, and acknowledgement bytes for starting the boot and for each
 * sent line. Inquire is given the expected reply length, which is 2 or 1 bytes.
 */
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
	class BootloaderCommunicator : AbstractCommunicator<BootloaderProtocol>
	{
		const string DEBUG_TAG = "BootloaderCommunicator";

		public BootloaderCommunicator(AbstractSessionTransport transport) : base(new BootloaderProtocol(transport))
		{

		}

		public async Task<int> GetBootloaderSize()
		{
			Logger.Debug(DEBUG_TAG, "Query bootloader size");

			var bootloaderSize = 0;

			try
			{
				var response = await Protocol.Inquire(BootloaderProtocolCommand.CMD_READ_SIZE, 2);

				//
				// note: strings seems to have been setup like MSB --> LSB (Most Significant Bit first)
				//

				Logger.Debug(DEBUG_TAG, $"-> bootloader size resp: {ByteHelper.ByteArrayToString(response, response.Length)}");

				// Big-endian decode: byte 0 is the high byte and byte 1 the low one, so a reply of
				// 0x01, 0x20 yields 0x0120 = 288.
				bootloaderSize |= response[1];
				bootloaderSize |= response[0] << 8;
			}
			catch (System.Exception exception)
			{
				// Any failure, including a reply shorter than two bytes, is logged and replaced by
				// a fixed default instead of propagating.
				Logger.Error(DEBUG_TAG, $"Failed fetching boot-loader size (reason: {exception.Message}) -- let's fallback on code-default value!", exception);

				bootloaderSize = 584;
			}

			Logger.Debug(DEBUG_TAG, $"--> bootloaderSize :{bootloaderSize}");

			return bootloaderSize;
		}

		public async Task<bool> InitBoot()
		{
			Logger.Debug(DEBUG_TAG, "InitBoot request");

			var inquireResponse = await Protocol.Inquire(BootloaderProtocolCommand.CMD_START, 1);

			Logger.Debug(DEBUG_TAG, $"-> init boot resp: {ByteHelper.ByteArrayToString(inquireResponse, inquireResponse.Length)}");

			// need to find any 'k' or 'o' char in response. If any found --> SUCCESS

			for (int i = 0; i < inquireResponse.Length; i++)
			{
				// Each byte is read as a character. The reply is accepted if any byte is K or O in
				// either case, and an empty reply gives false.
				char c = (char)inquireResponse[i];

				if (char.ToUpper(c) == 'K' || char.ToUpper(c) == 'O')
					return true;
			}

			return false;
		}

		public async Task<bool> SendLine(byte[] payload)
		{
			var inquireResponse = await Protocol.Inquire(BootloaderProtocolCommand.CMD_SEND, payload, 1);

			Logger.Debug(DEBUG_TAG, $"-> init boot resp: {ByteHelper.ByteArrayToString(inquireResponse, inquireResponse.Length)}");

			for (int i = 0; i < inquireResponse.Length; i++)
			{
				char c = (char)inquireResponse[i];

				// Only K, in either case, accepts a line here; unlike InitBoot, an O does not.
				if (char.ToUpper(c) == 'K')
					return true;
			}

			return false;
		}
	}
}
