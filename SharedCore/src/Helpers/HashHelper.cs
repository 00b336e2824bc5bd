using System.Security.Cryptography;
using System.Text;

namespace SharedCore.Helpers
{
    public static class HashHelper
    {
        /// <summary>
        /// The stored form of a password: SHA-256 of the UTF-8 password followed by the salt, as
        /// 64 upper-case hex digits.
        /// </summary>
        public static string HashPassword(string password, string salt)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes((password ?? string.Empty) + (salt ?? string.Empty)));
                var builder = new StringBuilder();

                foreach (var b in hash)
                {
                    builder.Append(b.ToString("X2"));
                }

                return builder.ToString();
            }
        }
    }
}
