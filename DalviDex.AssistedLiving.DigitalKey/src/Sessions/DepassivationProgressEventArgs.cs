using System;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Depassivation progress event arguments
    /// </summary>
    public class DepassivationProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Current depassivation count 
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Maximum depassivation count
        /// </summary>
        public int MaxCount { get; set; }

        /// <summary>
        /// Current battery  reading
        /// </summary>
        public int CurrentBatteryValue { get; set; }

        /// <summary>
        /// Default Contructor
        /// </summary>
        public DepassivationProgressEventArgs()
        {

        }
    }
}
