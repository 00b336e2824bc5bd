/*
 * Splits the callback URL into its query parameters. When a non-blank token is among them, it
 * releases the core blocker waiting under that token and hands it every parameter, the token
 * included. The response is empty whether or not a blocker was released.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// Handles a callback URL from another app (e.g. "dalvidex://callback?token=..."): the core
    /// blocker registered under the URL's token is released with the URL's query parameters.
    /// </summary>
    public class ParseInterAppCommUrlRequest : AbstractCoreRequest<ParseInterAppCommUrlResponse, ISharedCore>
    {
        private const string DEBUG_TAG = "ParseInterAppCommUrlRequest";
        private const string TOKEN_PARAMETER = "token";

        public string InterAppUrl { get; set; } = string.Empty;

        protected override Task<ParseInterAppCommUrlResponse> ProcessRequest()
        {
            // An empty, relative or malformed InterAppUrl makes the Uri constructor throw, so the
            // request fails instead of returning a response.
            Dictionary<string, string> parameters = new Uri(InterAppUrl).DecodeQueryParameters();

            if (parameters.TryGetValue(TOKEN_PARAMETER, out string token) && !string.IsNullOrWhiteSpace(token))
            {
                // A false result is only logged and does not fail the request.
                bool released = Core.Coreblockers.ReleaseCoreBlocker(token, parameters);
                Logger.Debug(DEBUG_TAG, $"Core blocker {token} released: {released}");
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Inter-app URL without a token, nothing to release");
            }

            return Task.FromResult(new ParseInterAppCommUrlResponse());
        }
    }
}
