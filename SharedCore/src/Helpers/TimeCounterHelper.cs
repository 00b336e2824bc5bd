/*
 * Maps a duration in seconds to one of a fixed set of text buckets.
 */
namespace SharedCore.Helpers
{
    public static class TimeCounterHelper
    {
        /// <summary>
        /// Thresholds run from largest to smallest and each test is strict, so a value on a
        /// boundary falls into the lower bucket. Exactly 60 gives "45-60 seconds" and 60.5 gives
        /// "&gt; 60 seconds". Zero, negative values and NaN fail every test and reach "&lt; 1
        /// second".
        /// </summary>
        public static string GetTimeCategory(double totalSeconds)
        {
            if (totalSeconds > 3600)
                return "> 60 minutes";

            if (totalSeconds > 1800)
                return "> 30 minutes";

            if (totalSeconds > 1200)
                return "> 20 minutes";

            if (totalSeconds > 600)
                return "> 10 minutes";

            if (totalSeconds > 300)
                return "> 5 minutes";

            if (totalSeconds > 120)
                return "> 2 minutes";

            if (totalSeconds > 60)
                return "> 60 seconds";

            if (totalSeconds > 45)
                return "45-60 seconds";

            if (totalSeconds > 30)
                return "30-45 seconds";

            if (totalSeconds > 20)
                return "20-30 seconds";

            if (totalSeconds > 15)
                return "15-20 seconds";

            if (totalSeconds > 10)
                return "10-15 seconds";

            if (totalSeconds > 5)
                return "5-10 seconds";

            if (totalSeconds > 2)
                return "2-5 seconds";

            // A value of exactly 1.0 is not greater than 1, so it returns "< 1 second".
            if (totalSeconds > 1)
                return "1-2 seconds";

            return "< 1 second";
        }
    }
}
