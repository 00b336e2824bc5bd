/*
 * Builds an HTTP request from an address, a query, an optional JSON body and headers, lets an
 * optional authenticator sign it, and sends it through one HttpClient, returning the response
 * whatever its status. DoRequest loops over attempts and calls Send once for each attempt. Send
 * builds a fresh request every time, because a sent HttpRequestMessage cannot be sent again. It
 * turns timeouts, TLS failures and connection failures into SharedCoreException codes. Each
 * request's time limit comes from its own CancellationTokenSource, because the client's own
 * timeout is infinite.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Server.Interfaces;

namespace SharedCore.Server
{
    /// <summary>
    /// Sends JSON requests to a server and hands back the response as it is, whatever its status;
    /// callers check the status code. A failure to reach the server becomes a SharedCoreException.
    /// </summary>
    public class RestClient
    {
        private const string DEBUG_TAG = "RestClient";
        private const int RetryAttempts = 3;

        /// <summary>
        /// One client serves every request this RestClient sends, so all requests share one handler
        /// and its cookie setting.
        /// </summary>
        private readonly HttpClient httpClient;

        public RestClient(bool useCookies)
        {
            HttpClientHandler handler = new HttpClientHandler
            {
                UseCookies = useCookies
            };
            // The timeout is infinite so that only the per-request token in Send ends a request;
            // HttpClient's 100 s default would otherwise cut off calls given a longer
            // timeoutSeconds.
            httpClient = new HttpClient(handler)
            {
                Timeout = Timeout.InfiniteTimeSpan
            };
        }

        /// <summary>
        /// Applied to every request sent with useAuthenticator, when set.
        /// </summary>
        public IRestClientAuthenticator Authenticator { get; set; }

        /// <param name="url">The address, without query.</param>
        /// <param name="parameters">The query, appended to the address as given (e.g. "?id=1").</param>
        /// <param name="retry">Retries a request that did not reach the server, up to three attempts.</param>
        public async Task<HttpResponseMessage> DoRequest(string url, HttpMethod method, string jsonContent, string parameters, List<KeyValuePair<string, string>> headers, bool useAuthenticator = true, int timeoutSeconds = 60, bool retry = false)
        {
            // With retry, up to three sends are made: failures on attempts 1 and 2 are logged and
            // retried, and a failure on attempt 3 reaches the caller.
            int attempts = retry ? RetryAttempts : 1;
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    // The filter lets the exception escape on the last attempt and on a
                    // certificate failure. A response with an error status returns here and is
                    // never retried.
                    return await Send(url + parameters, method, jsonContent, headers, useAuthenticator, timeoutSeconds);
                }
                catch (SharedCoreException ex) when (attempt < attempts && ex.GetEnumErrorCode() != SharedCoreErrorCode.SSLCertificateCouldNotBeValidated)
                {
                    Logger.Debug(DEBUG_TAG, $"Attempt {attempt} of {method} {url} failed, retrying: {ex.Message}");
                }
            }
        }

        private async Task<HttpResponseMessage> Send(string requestUrl, HttpMethod method, string jsonContent, List<KeyValuePair<string, string>> headers, bool useAuthenticator, int timeoutSeconds)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, requestUrl))
            using (CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
            {
                // A null or empty body sends no content, so an authenticator then sees no body.
                if (!string.IsNullOrEmpty(jsonContent))
                {
                    request.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                }

                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        // TryAddWithoutValidation accepts values that the typed header parsers
                        // would reject; a null value is sent as an empty one.
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value ?? string.Empty);
                    }
                }

                // The authenticator runs after the body and headers are in place, because a signer
                // such as HmacSha256Authenticator reads the body and replaces any Authorization
                // header.
                if (useAuthenticator && Authenticator != null)
                {
                    await Authenticator.Apply(method, request);
                }

                Logger.Debug(DEBUG_TAG, $"{method} {request.RequestUri}");
                try
                {
                    // The filter on timeout.IsCancellationRequested tells this request's timeout
                    // apart from other cancellations, which pass through unchanged.
                    HttpResponseMessage response = await httpClient.SendAsync(request, timeout.Token);
                    Logger.Debug(DEBUG_TAG, $"{method} {request.RequestUri} answered {(int)response.StatusCode}");
                    return response;
                }
                catch (OperationCanceledException ex) when (timeout.IsCancellationRequested)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.ServerTimeout, 0, $"No answer within {timeoutSeconds} s from {request.RequestUri}", ex);
                }
                catch (HttpRequestException ex) when (ex.InnerException is AuthenticationException)
                {
                    // An AuthenticationException inside means the TLS handshake failed; DoRequest
                    // never retries this code.
                    throw new SharedCoreException(SharedCoreErrorCode.SSLCertificateCouldNotBeValidated, 0, ex.Message, ex);
                }
                catch (HttpRequestException ex)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.ServerContactFailed, 0, ex.Message, ex);
                }
            }
        }
    }
}
