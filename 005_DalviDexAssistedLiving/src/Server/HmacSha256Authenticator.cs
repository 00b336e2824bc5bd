using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SharedCore.Server.Interfaces;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.Server
{
    /// <summary>
    /// Signs every request with HMAC-SHA256 over the data encryption key the server gave at login.
    /// The signed text is the method, the path and query, the Unix time, a nonce and the Base64
    /// SHA-256 of the body, one per line; the Authorization header carries
    /// "HMAC-SHA256 deviceId:time:nonce:signature".
    /// </summary>
    public class HmacSha256Authenticator : IRestClientAuthenticator
    {
        public const string SCHEME = "HMAC-SHA256";

        private readonly string deviceId;
        private readonly byte[] key;

        public HmacSha256Authenticator(string deviceId, string dataEncryptionKey)
        {
            this.deviceId = deviceId;
            this.key = Encoding.UTF8.GetBytes(dataEncryptionKey);
        }

        public async Task Apply(HttpMethod method, HttpRequestMessage request)
        {
            byte[] body = request.Content == null ? new byte[0] : await request.Content.ReadAsByteArrayAsync();
            string bodyHash = Convert.ToBase64String(SHA256.HashData(body));
            string pathAndQuery = request.RequestUri.IsAbsoluteUri ? request.RequestUri.PathAndQuery : request.RequestUri.OriginalString;
            long time = new DateTimeOffset(TimeManager.GetTimeUTC()).ToUnixTimeSeconds();
            string nonce = Guid.NewGuid().ToString("N");

            string textToSign = string.Join("\n", method.Method, pathAndQuery, time, nonce, bodyHash);

            using (var hmac = new HMACSHA256(key))
            {
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(textToSign)));
                request.Headers.Authorization = new AuthenticationHeaderValue(SCHEME, $"{deviceId}:{time}:{nonce}:{signature}");
            }
        }
    }
}
