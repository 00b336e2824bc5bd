using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Server.Interfaces;
using SharedCore.Time;

namespace SharedCore.Server
{
    /// <summary>
    /// Signs every request with HMAC-SHA256 under the key the device shares with the server. The
    /// signed text is the method, the path with query, the UTC time and the body, one per line;
    /// the header is "Authorization: HMAC-SHA256 deviceId:time:base64(signature)".
    /// </summary>
    public class HmacSha256Authenticator : IRestClientAuthenticator
    {
        private readonly string deviceId;
        private readonly byte[] key;

        public HmacSha256Authenticator(string deviceId, string key)
        {
            this.deviceId = deviceId ?? string.Empty;
            this.key = Encoding.UTF8.GetBytes(key ?? string.Empty);
        }

        public async Task Apply(HttpMethod method, HttpRequestMessage request)
        {
            string time = DateTimeHandler.GetISO8601UTCString(TimeManager.GetTimeUTC());
            string body = request.Content == null ? string.Empty : await request.Content.ReadAsStringAsync();
            string signedText = string.Join("\n", method.Method, request.RequestUri.PathAndQuery, time, body);

            using (HMACSHA256 hmac = new HMACSHA256(key))
            {
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signedText)));
                request.Headers.Remove("Authorization");
                request.Headers.TryAddWithoutValidation("Authorization", $"HMAC-SHA256 {deviceId}:{time}:{signature}");
            }
        }
    }
}
