using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;

namespace SharedCore.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// Replace a string with the value *****HIDDEN VALUE*****
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [return: NotNullIfNotNull("value")]
        public static string MaskWithStars(this string value)
        {
            // Any non-null input, even an empty string, gives the same fixed text, so the length
            // of the original is never shown.
            if (value == null)
            {
                return string.Empty;
            }

            return "*****HIDDEN VALUE*****";
        }

        /// <summary>
        /// Replace a string with a SHA256 Hash
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        [return: NotNullIfNotNull("inputString")]
        public static string MaskWithHash(this string inputString)
        {
            // The output is always 64 uppercase hex characters, and equal inputs give equal
            // hashes, so masked values can still be compared.
            var sb = new StringBuilder();
            using (var hash = new System.Security.Cryptography.SHA256Managed())
            {
                foreach (var b in hash.ComputeHash(Encoding.UTF8.GetBytes(inputString)))
                    sb.Append(b.ToString("X2"));

            }
            return sb.ToString();
        }

        /// <summary>
        /// If string is null, return string.empty, otherwise return the value itself
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [return: NotNullIfNotNull("value")]
        public static string GetValue(this string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Replaces every sign that is not a-z AND is not A-Z AND is not a number with an empty string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [return: NotNullIfNotNull("input")]
        public static string ToAlphaNumericOnly(this string input)
        {
            // Whitespace-only input returns empty here and in the filters below. The character
            // classes are ASCII only, so accented letters and non-Latin digits are removed.
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            Regex rgx = new Regex("[^a-zA-Z0-9]");
            return rgx.Replace(input, "");
        }

        /// <summary>
        /// Replaces every sign that is not a-z AND is not A-Z with an empty string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [return: NotNullIfNotNull("input")]
        public static string ToAlphaOnly(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            Regex rgx = new Regex("[^a-zA-Z]");
            return rgx.Replace(input, "");
        }

        /// <summary>
        /// Replaces every sign that is not a number with an empty string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [return: NotNullIfNotNull("input")]
        public static string ToNumericOnly(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            Regex rgx = new Regex("[^0-9]");
            return rgx.Replace(input, "");
        }

        /// <summary>
        /// Replaces every sign that is not numeric AND is not + with an empty string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [return: NotNullIfNotNull("input")]
        public static string ToPhonenumberOnly(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            // The plus sign is kept wherever it appears, not only at the start.
            Regex rgx = new Regex("[^+0-9]");
            return rgx.Replace(input, "");
        }

        public static bool IsValidPhonenumber(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }

            // This accepts any number of leading plus signs, then only digits, whitespace, '-',
            // '.' and '/'. A string of separators with no digits still matches.
            Regex rgx = new Regex(@"^[+]*[-\s\./0-9]*$");
            return rgx.IsMatch(input);
        }

        /// <summary>
        /// Unlike string.GetHashCode, which .NET Core randomizes per process, this gives the same
        /// value on every run, so it can be stored or compared across runs. A null string throws.
        /// </summary>
        public static int GetDeterministicHashCode(this string str)
        {
            unchecked
            {
                int hash1 = (5381 << 16) + 5381;
                int hash2 = hash1;

                // Characters are taken in pairs, even indexes into hash1 and odd ones into hash2.
                // The break stops an odd-length string from reading past the end.
                for (int i = 0; i < str.Length; i += 2)
                {
                    hash1 = ((hash1 << 5) + hash1) ^ str[i];
                    if (i == str.Length - 1)
                        break;
                    hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
                }

                // The unchecked block lets the arithmetic wrap around instead of throwing.
                return hash1 + (hash2 * 1566083941);
            }
        }
    }
}
