// Stands in for Yort.Ntp.Portable (not served): a small SNTP (RFC 4330) client over UDP that asks
// one server for the time.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Yort.Ntp
{
    public class RequestTimeResult
    {
        public RequestTimeResult(DateTime ntpTime)
        {
            NtpTime = ntpTime;
        }

        /// <summary>
        /// The server's transmit time, UTC.
        /// </summary>
        public DateTime NtpTime { get; }
    }

    public class NtpNetworkException : Exception
    {
        public NtpNetworkException(string message, int socketErrorCode, Exception innerException = null) : base(message, innerException)
        {
            SocketErrorCode = socketErrorCode;
        }

        public int SocketErrorCode { get; }
    }

    public class NtpClient
    {
        private const int NtpPort = 123;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly string serverAddress;

        private readonly int serverPort = NtpPort;

        public NtpClient(string serverAddress)
        {
            // There is no Internet time here: the setting DALVIDEX_NTP_SERVER ("host:port") points
            // the client at a time server on this machine instead of the one the caller names.
            string localServer = Environment.GetEnvironmentVariable("DALVIDEX_NTP_SERVER");
            if (!string.IsNullOrEmpty(localServer))
            {
                string[] hostAndPort = localServer.Split(':');
                serverAddress = hostAndPort[0];
                // A value with no colon keeps port 123, and a port part that is not a whole number
                // makes int.Parse throw FormatException out of the constructor.
                serverPort = hostAndPort.Length > 1 ? int.Parse(hostAndPort[1]) : NtpPort;
            }

            this.serverAddress = serverAddress;
        }

        public async Task<RequestTimeResult> RequestTimeAsync()
        {
            // Leap indicator 0, version 3, mode 3 (client).
            var request = new byte[48];
            request[0] = 0x1B;

            try
            {
                using (var udpClient = new UdpClient())
                using (var cancellation = new CancellationTokenSource(Timeout))
                {
                    await udpClient.SendAsync(new ReadOnlyMemory<byte>(request), serverAddress, serverPort, cancellation.Token).ConfigureAwait(false);
                    var reply = await udpClient.ReceiveAsync(cancellation.Token).ConfigureAwait(false);

                    var data = reply.Buffer;
                    var mode = data.Length >= 48 ? data[0] & 0x07 : 0;

                    if (mode != 4 && mode != 5)
                    {
                        throw new NtpNetworkException("Invalid NTP reply.", (int)SocketError.ProtocolNotSupported);
                    }

                    return new RequestTimeResult(ReadTimestamp(data, 40));
                }
            }
            catch (SocketException ex)
            {
                throw new NtpNetworkException(ex.Message, (int)ex.SocketErrorCode, ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new NtpNetworkException("NTP request timed out.", (int)SocketError.TimedOut, ex);
            }
        }

        private static DateTime ReadTimestamp(byte[] data, int offset)
        {
            ulong seconds = (ulong)data[offset] << 24 | (ulong)data[offset + 1] << 16 | (ulong)data[offset + 2] << 8 | data[offset + 3];
            ulong fraction = (ulong)data[offset + 4] << 24 | (ulong)data[offset + 5] << 16 | (ulong)data[offset + 6] << 8 | data[offset + 7];
            var milliseconds = seconds * 1000 + (fraction * 1000 >> 32);

            return NtpEpoch.AddMilliseconds(milliseconds);
        }
    }
}
