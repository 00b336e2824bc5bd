using System;

namespace SharedCore.Helpers
{
    public static class Base64Url
    {
        /// <summary>
        /// True when the text is non-empty Base64 that Convert.FromBase64String reads.
        /// </summary>
        public static bool IsBase64String(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var buffer = new byte[value.Length];
            return Convert.TryFromBase64String(value.Trim(), buffer, out _);
        }
    }
}
