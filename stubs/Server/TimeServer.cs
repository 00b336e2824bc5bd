// Stands in for the Internet time servers the app asks (NTP): an SNTP server on 127.0.0.1 that
// answers with this machine's clock. A run points the app's NTP client at it with the setting
// DALVIDEX_NTP_SERVER ("127.0.0.1:<port>").
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs.Server
{
    public sealed class TimeServer : IDisposable
    {
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly UdpClient socket;

        /// <summary>"127.0.0.1:port", the value for DALVIDEX_NTP_SERVER.</summary>
        public string Address { get; }

        private TimeServer(UdpClient socket)
        {
            this.socket = socket;
            Address = socket.Client.LocalEndPoint.ToString();
            _ = Task.Run(Serve);
        }

        /// <summary>Port 0 picks a free port.</summary>
        public static TimeServer Start(int port = 0)
        {
            return new TimeServer(new UdpClient(new IPEndPoint(IPAddress.Loopback, port)));
        }

        private async Task Serve()
        {
            while (true)
            {
                UdpReceiveResult request;
                try
                {
                    request = await socket.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                if (request.Buffer.Length < 48)
                {
                    continue;
                }

                // Leap indicator 0, the client's version, mode 4 (server); stratum 1; the transmit
                // time is the clock now.
                var reply = new byte[48];
                reply[0] = (byte)((request.Buffer[0] & 0x38) | 4);
                reply[1] = 1;
                Array.Copy(request.Buffer, 40, reply, 24, 8);
                WriteTimestamp(reply, 32, DateTime.UtcNow);
                WriteTimestamp(reply, 40, DateTime.UtcNow);
                await socket.SendAsync(reply, reply.Length, request.RemoteEndPoint);
            }
        }

        private static void WriteTimestamp(byte[] data, int offset, DateTime utc)
        {
            double seconds = (utc - NtpEpoch).TotalSeconds;
            ulong whole = (ulong)seconds;
            ulong fraction = (ulong)((seconds - whole) * 4294967296.0);
            for (int i = 0; i < 4; i++)
            {
                data[offset + i] = (byte)(whole >> (24 - 8 * i));
                data[offset + 4 + i] = (byte)(fraction >> (24 - 8 * i));
            }
        }

        public void Dispose()
        {
            socket.Dispose();
        }
    }
}
