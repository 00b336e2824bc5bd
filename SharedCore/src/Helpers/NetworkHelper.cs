using System.Collections.Generic;
using System.Linq;

namespace SharedCore.Helpers
{
    /// <summary>
    /// Wi-Fi channel arithmetic (IEEE 802.11 channel numbering) for the Wi-Fi analysis.
    /// </summary>
    public static class NetworkHelper
    {
        /// <summary>
        /// The channel number of a frequency in MHz; 0 for a frequency outside the 2.4, 5 and 6 GHz bands.
        /// </summary>
        public static int ConvertFrequencyToChannel(int frequency)
        {
            if (frequency == 2484)
            {
                return 14;
            }

            if (frequency >= 2412 && frequency < 2484)
            {
                return (frequency - 2407) / 5;
            }

            if (frequency >= 5160 && frequency <= 5885)
            {
                return (frequency - 5000) / 5;
            }

            if (frequency >= 5955 && frequency <= 7115)
            {
                return (frequency - 5950) / 5;
            }

            return 0;
        }

        /// <summary>
        /// The band of a frequency in MHz: "2.4GHz", "5GHz", "6GHz", or empty outside them.
        /// </summary>
        public static string ExtractFrequencyClass(int frequency)
        {
            if (frequency >= 2400 && frequency < 2500)
            {
                return "2.4GHz";
            }

            if (frequency >= 5150 && frequency < 5925)
            {
                return "5GHz";
            }

            if (frequency >= 5925 && frequency <= 7125)
            {
                return "6GHz";
            }

            return string.Empty;
        }

        /// <summary>
        /// How many of the scanned channels are the given channel; 0 when there is no channel.
        /// </summary>
        public static int CountConcurrentChannels(int? channel, List<int> channels)
        {
            if (!channel.HasValue || channels == null)
            {
                return 0;
            }

            return channels.Count(c => c == channel.Value);
        }
    }
}
