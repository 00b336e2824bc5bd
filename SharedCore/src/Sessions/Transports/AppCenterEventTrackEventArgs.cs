using System;
using System.Collections.Generic;

namespace SharedCore.Sessions.Transports
{
    /// <summary>
    /// An analytics event raised by a transport, for the request that runs it to track.
    /// </summary>
    public class AppCenterEventTrackEventArgs : EventArgs
    {
        public AppCenterEventTrackEventArgs(string eventName, Dictionary<string, string> optionalMetadata)
        {
            EventName = eventName;
            OptionalMetadata = optionalMetadata ?? new Dictionary<string, string>();
        }

        public string EventName { get; private set; }

        public Dictionary<string, string> OptionalMetadata { get; private set; }
    }
}
