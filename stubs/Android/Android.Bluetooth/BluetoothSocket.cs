// Stands in for the Android API (Mono.Android): Android.Bluetooth.BluetoothSocket and
// BluetoothServerSocket (RFCOMM). A client socket connects to the simulated device at the remote
// address when it offers the service UUID; its output stream hands each write to the device
// (SimulatedDevice.Write with characteristic Guid.Empty) and its input stream reads what the device
// sends on Guid.Empty, until either side ends the connection. A server socket waits for a client;
// the simulated devices never connect to the phone, so its accept ends by timeout or close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Stubs.Android.Devices;

namespace Android.Bluetooth
{
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        const int ConnectMilliseconds = 300;

        readonly Java.Util.UUID uuid;
        readonly InputStreamOfDevice input = new InputStreamOfDevice();
        readonly OutputStreamToDevice output;
        SimulatedDevice remote;
        bool closed;

        internal BluetoothSocket(BluetoothDevice device, Java.Util.UUID uuid)
        {
            RemoteDevice = device;
            this.uuid = uuid;
            output = new OutputStreamToDevice(this);
        }

        public BluetoothDevice RemoteDevice { get; }

        public bool IsConnected
        {
            get
            {
                lock (this)
                {
                    return remote != null;
                }
            }
        }

        public Stream InputStream => input;

        public Stream OutputStream => output;

        /// <summary>
        /// Unlike Android, which connects over the radio, this always waits a fixed 300 ms first.
        /// It then fails with IOException when the address has no simulated device, the device does
        /// not offer this service UUID, or Bluetooth is off. A Close during that wait makes it fail
        /// with "socket closed" instead.
        /// </summary>
        public async Task ConnectAsync()
        {
            await Task.Delay(ConnectMilliseconds);
            var device = RemoteDevice.Simulated;
            if (device == null || !device.ServiceUuids.Contains(uuid.ToGuid()) || !BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                throw new IOException("read failed, socket might closed or timeout, read ret: -1");
            }

            lock (this)
            {
                if (closed)
                {
                    throw new IOException("socket closed");
                }
                remote = device;
            }
            device.DataSent += OnDataSent;
            device.ConnectionDropped += OnConnectionDropped;
            device.Connect();
        }

        public void Close()
        {
            SimulatedDevice device;
            lock (this)
            {
                closed = true;
                device = remote;
                remote = null;
            }
            input.End();
            if (device != null)
            {
                device.DataSent -= OnDataSent;
                device.ConnectionDropped -= OnConnectionDropped;
                if (device.IsConnected)
                {
                    device.Disconnect();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }

        internal void Write(byte[] data)
        {
            SimulatedDevice device;
            lock (this)
            {
                device = remote;
            }
            if (device == null)
            {
                throw new IOException("socket closed");
            }
            device.Write(Guid.Empty, data);
        }

        void OnDataSent(Guid characteristic, byte[] data)
        {
            if (characteristic == Guid.Empty)
            {
                input.Add(data);
            }
        }

        void OnConnectionDropped()
        {
            SimulatedDevice device;
            lock (this)
            {
                device = remote;
                remote = null;
            }
            if (device != null)
            {
                device.DataSent -= OnDataSent;
                device.ConnectionDropped -= OnConnectionDropped;
            }
            input.End();
        }

        sealed class InputStreamOfDevice : Stream
        {
            readonly Queue<byte[]> received = new Queue<byte[]>();
            readonly SemaphoreSlim available = new SemaphoreSlim(0);
            byte[] current = new byte[0];
            int position;
            bool ended;

            public void Add(byte[] data)
            {
                lock (received)
                {
                    if (ended)
                    {
                        return;
                    }
                    received.Enqueue(data.ToArray());
                }
                available.Release();
            }

            public void End()
            {
                lock (received)
                {
                    if (ended)
                    {
                        return;
                    }
                    ended = true;
                }
                available.Release();
            }

            public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                while (position >= current.Length)
                {
                    await available.WaitAsync(cancellationToken);
                    lock (received)
                    {
                        if (received.Count > 0)
                        {
                            current = received.Dequeue();
                            position = 0;
                        }
                        else if (ended)
                        {
                            available.Release();
                            throw new IOException("bt socket closed, read return: -1");
                        }
                    }
                }

                var read = Math.Min(count, current.Length - position);
                Array.Copy(current, position, buffer, offset, read);
                position += read;
                return read;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();
            }

            protected override void Dispose(bool disposing)
            {
                End();
                base.Dispose(disposing);
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        sealed class OutputStreamToDevice : Stream
        {
            readonly BluetoothSocket socket;
            bool closed;

            public OutputStreamToDevice(BluetoothSocket socket)
            {
                this.socket = socket;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (closed)
                {
                    throw new IOException("socket closed");
                }
                var data = new byte[count];
                Array.Copy(buffer, offset, data, 0, count);
                socket.Write(data);
            }

            /// <summary>
            /// The token is ignored and the write finishes before this returns, while the base
            /// Stream.WriteAsync gives a canceled task for a token that is already canceled.
            /// </summary>
            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                Write(buffer, offset, count);
                return Task.CompletedTask;
            }

            protected override void Dispose(bool disposing)
            {
                closed = true;
                base.Dispose(disposing);
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }

    public sealed class BluetoothServerSocket : Java.Lang.Object
    {
        readonly TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal BluetoothServerSocket(string name, Java.Util.UUID uuid)
        {
            Name = name;
            Uuid = uuid;
        }

        internal string Name { get; }

        internal Java.Util.UUID Uuid { get; }

        /// <summary>
        /// Waits for a client for the time given; no client comes here, so it throws IOException on
        /// timeout ("Try again") or when the socket is closed.
        /// </summary>
        public async Task<BluetoothSocket> AcceptAsync(int timeout)
        {
            if (closed.Task.IsCompleted)
            {
                throw new IOException("bt socket is not in listen state");
            }
            var ended = await Task.WhenAny(closed.Task, Task.Delay(timeout < 0 ? Timeout.Infinite : timeout));
            throw new IOException(ended == closed.Task ? "bt socket closed, read return: -1" : "Try again");
        }

        public void Close()
        {
            closed.TrySetResult(true);
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }
    }
}
