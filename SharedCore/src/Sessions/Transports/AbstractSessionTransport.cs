using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Logging;

namespace SharedCore.Sessions.Transports
{
    /// <summary>
    /// A byte link to a device (RFCOMM or BLE). Platforms implement SetupTransport and
    /// WriteTransportData and report data, disconnects and analytics events through the protected
    /// methods; sessions use Setup, Write, Cleanup and the events.
    /// </summary>
    public abstract class AbstractSessionTransport
    {
        private const string DEBUG_TAG = "AbstractSessionTransport";

        private readonly ManualResetEventSlim disconnected = new ManualResetEventSlim(true);
        private bool connected;

        public abstract SessionTransportType TransportType { get; }

        public bool Connected
        {
            get => connected;
            protected set
            {
                connected = value;
                if (value)
                {
                    disconnected.Reset();
                }
                else
                {
                    disconnected.Set();
                }
            }
        }

        public bool IsCancelled { get; set; }

        public event EventHandler<byte[]> OnReceivedTransportData;

        public event EventHandler OnTransportDisconnected;

        public event EventHandler<AppCenterEventTrackEventArgs> OnAppCenterTrackEvent;

        protected abstract Task<bool> SetupTransport(TimeSpan timeout);

        protected abstract Task<bool> WriteTransportData(byte[] data);

        /// <summary>
        /// Connects; a transport is reused, so a cancel of an earlier session is cleared first.
        /// </summary>
        public Task<bool> Setup(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, $"Setting up {TransportType} transport (timeout {timeout})");
            IsCancelled = false;
            return SetupTransport(timeout);
        }

        public Task<bool> Write(byte[] data)
        {
            return WriteTransportData(data);
        }

        /// <summary>
        /// The base cancels the transport; subclasses disconnect and release their link.
        /// </summary>
        public virtual Task<bool> Cleanup(bool forced = false)
        {
            Cancel();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Waits until the transport is disconnected; false when the timeout passes first.
        /// </summary>
        public Task<bool> AwaitCleanup(TimeSpan timeout)
        {
            return Task.Run(() => disconnected.Wait(timeout));
        }

        public virtual bool Cancel()
        {
            IsCancelled = true;
            return true;
        }

        public virtual string GetRemoteAddress()
        {
            return string.Empty;
        }

        public virtual string GetRemoteName()
        {
            return string.Empty;
        }

        protected void ReceivedTransportData(byte[] data)
        {
            OnReceivedTransportData?.Invoke(this, data);
        }

        protected void TransportDisconnected()
        {
            OnTransportDisconnected?.Invoke(this, EventArgs.Empty);
        }

        protected void OnTrackAppCenterEvent(string eventName, Dictionary<string, string> optionalMetadata)
        {
            OnAppCenterTrackEvent?.Invoke(this, new AppCenterEventTrackEventArgs(eventName, optionalMetadata));
        }
    }
}
