using System;
using System.Security.Cryptography;

namespace SharedCore.Helpers
{
    /// <summary>
    /// Provides a secure random number generator.
    /// </summary>
    /// <remarks>
    /// Original code taken from the article named "Best practices for using the random number generator (C#)" on MSDN.
    /// https://msdn.microsoft.com/en-us/library/system.security.cryptography.rngcryptoserviceprovider(v=vs.110).aspx
    /// </remarks>
    public static class SecureRandom
    {
        /// <summary>
        /// Fetches random numbers.
        /// </summary>
        private static readonly RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create();

        /// <summary>
        /// Fills an array of bytes with a cryptographically strong sequence of random values.
        /// </summary>
        /// <param name="bytes">An array of bytes to contain random values.</param>
        public static void GetBytes(byte[] bytes)
        {
            // The static generator is shared by every caller in the process.
            randomNumberGenerator.GetBytes(bytes);
        }

        /// <summary>
        /// Creates an array with the specified number of random bytes.
        /// </summary>
        /// <param name="size">The number of random bytes to create.</param>
        /// <returns>An array containing a cryptographically strong sequence of random values.</returns>
        public static byte[] RandomBytes(int size)
        {
            byte[] bytes = new byte[size];
            randomNumberGenerator.GetBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// Computes a random double precision floating point value between 0.0 and 1.0.
        /// </summary>
        /// <returns>A random double precision floating point value between 0.0 and 1.0.</returns>
        public static double RandomDouble()
        {
            byte[] bytes = RandomBytes(8);

            // Convert byte array to a long integer value.
            long rand = BitConverter.ToInt64(bytes, 0);

            // Make the value non-negative.
            long abs = rand < 0 ? ~rand : rand;

            // Convert to double by dividing by the maximum positive long value. This creates
            // a range 0 and 1, which is what a random Double normally is.
            const double divisor = long.MaxValue;

            // Both ends are possible, so the result lies in [0.0, 1.0] inclusive.
            return abs / divisor;
        }

        /// <summary>
        /// Computes a random 64-bit integer between the provided minimum and maximum values.
        /// </summary>
        /// <param name="min">The inclusive minimum bound.</param>
        /// <param name="max">The maximum bound.</param>
        /// <returns>A random integer.</returns>
        public static long RandomInt64(long min = 0, long max = long.MaxValue)
        {
            // Equal bounds are rejected, so the range always has at least two values.
            if (min >= max)
            {
                throw new ArgumentOutOfRangeException(nameof(min), min,
                    $"Minimium value must be less than the maximum value.");
            }

            // Requiring min to be at least 0 keeps max - min from overflowing when max is near the
            // top of the type.
            if (min < 0)
            {
                throw new ArgumentException("Minimum value must be at least 0.", nameof(min));
            }

            // Offset is always 0..max
            max = max - min;

            // Scale a random value between 0 and 1 to the offset.
            double val = Math.Round(max * RandomDouble());

            // Force the min/max.
            return (long)(min + val);
        }

        /// <summary>
        /// Computes a random 32-bit integer between the provided minimum and maximum values.
        /// </summary>
        /// <param name="min">The inclusive minimum bound.</param>
        /// <param name="max">The maximum bound.</param>
        /// <returns>A random integer.</returns>
        public static int RandomInt32(int min = 0, int max = int.MaxValue)
        {
            // The same bounds rules and inclusive [min, max] result as RandomInt64 apply here.
            if (min >= max)
            {
                throw new ArgumentOutOfRangeException(nameof(min), min,
                    $"Minimium value must be less than the maximum value.");
            }

            if (min < 0)
            {
                throw new ArgumentException("Minimum value must be at least 0.", nameof(min));
            }

            // Offset is always 0..max
            max = max - min;

            // Scale a random value between 0 and 1 to the offset.
            double val = Math.Round(max * RandomDouble());

            // Force the min/max.
            return (int)(min + val);
        }
    }
}
