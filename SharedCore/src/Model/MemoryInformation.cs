namespace SharedCore.Model
{
    public class MemoryInformation
    {
        /// <summary>
        /// Maximum memory available for the app
        /// </summary>
        public long HeapMaxSize { get; set; }

        /// <summary>
        /// Current memory usage by the app
        /// </summary>
        public long HeapCurrentSize { get; set; }

        /// <summary>
        /// Probably more consumed then used (by GC)
        /// </summary>
        public long AvailableHeap { get; set; }

        /// <summary>
        /// System total memory
        /// </summary>
        public long TotalSystemMemory { get; set; }

        /// <summary>
        /// System memory which is not occupied by apps and services
        /// </summary>
        public long AvailableSystemMemory { get; set; }

        /// <summary>
        /// System will treat remaining memory as low, and start cleaning cache
        /// </summary>
        public long LowMemoryThreshold { get; set; }

        public bool IsInLowMemoryMode { get; set; }

        /// <summary>
        /// Get memory warning based on the memory threshold set for this sytem
        /// </summary>
        /// <value><c>true</c> if memory warning; otherwise, <c>false</c>.</value>
        public bool MemoryWarning
        {
            get
            {
                // Any single condition raises the warning. An unfilled instance (all zeros)
                // reports a warning, since 0 >= 0.
                if (HeapCurrentSize >= HeapMaxSize)
                    return true;

                if (AvailableHeap <= 0)
                    return true;

                // Example: a threshold of 200 MB with 150 MB available warns, and equal values
                // also warn.
                if (AvailableSystemMemory <= LowMemoryThreshold)
                    return true;

                // Falls back to the platform's own low-memory flag.
                return IsInLowMemoryMode;
            }
        }

        /// <summary>
        /// Same as <see cref="HeapCurrentSize"/>
        /// </summary>
        public ulong UsedMemory { get; set; }
    }
}
