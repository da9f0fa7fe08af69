/*
 * Sends HTTP requests to one service whose base address comes from the configuration.
 * CreateRequest collects the method, endpoint and query parameters. SendRequest turns the
 * parameters into an escaped query string, sends the request synchronously and reads the whole
 * body. TryReadAsString wraps a GET, so a failure comes back through an out exception instead of
 * being thrown. Every instance wraps the one static handler, so connections are pooled across
 * clients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Rest
{
    /// <summary>
    /// <see cref="IRestClient"/> over <see cref="HttpClient"/>.
    /// </summary>
    public class RestClient : IRestClient, IDisposable
    {
        /// <summary>Shared by all clients, so a client made per call opens no sockets of its own.</summary>
        private static readonly HttpMessageHandler Handler = new SocketsHttpHandler();

        private readonly HttpClient httpClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestClient"/> class.
        /// </summary>
        public RestClient(IRestClientConfiguration config)
        {
            // Passing false as disposeHandler keeps the shared handler alive when this client is
            // disposed. BaseUrl must be an absolute address, or the Uri constructor throws.
            httpClient = new HttpClient(Handler, false) { BaseAddress = new Uri((config ?? throw new ArgumentNullException(nameof(config))).BaseUrl) };
        }

        /// <inheritdoc/>
        public IRestRequest CreateRequest(HttpMethod method, string endPoint) => new RestRequest(method, endPoint);

        /// <inheritdoc/>
        public IRestResponse SendRequest(IRestRequest request)
        {
            // Names and values are percent-escaped, and a null value becomes empty: parameters (q,
            // "a b") and (n, null) give "q=a%20b&n=".
            var query = string.Join("&", request.Parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
            // With no parameters the endpoint is sent unchanged, with no trailing '?'. A relative
            // endpoint is resolved against BaseAddress.
            using (var response = httpClient.Send(new HttpRequestMessage(request.Method, query.Length == 0 ? request.EndPoint : $"{request.EndPoint}?{query}")))
            using (var reader = new StreamReader(response.Content.ReadAsStream()))
            {
                // The body is read in full, whatever the status code, before the response is
                // disposed.
                return new RestResponse { StatusCode = response.StatusCode, Content = reader.ReadToEnd() };
            }
        }

        /// <inheritdoc/>
        public bool TryReadAsString(string endPoint, out string content, out Exception exception)
        {
            content = null;
            try
            {
                var response = SendRequest(CreateRequest(HttpMethod.Get, endPoint));
                // Any status below 400 counts as success, so a 404 or a 500 falls through to the
                // exception.
                if ((int)response.StatusCode < 400)
                {
                    content = response.Content;
                    exception = null;
                    return true;
                }
                exception = new HttpRequestException($"Status code {response.StatusCode}: {response.Content}", null, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Network errors and timeouts end up here, and content stays null.
                exception = ex;
            }
            return false;
        }

        /// <inheritdoc/>
        public void Dispose() => httpClient.Dispose();

        private class RestRequest : IRestRequest
        {
            public RestRequest(HttpMethod method, string endPoint)
            {
                Method = method;
                EndPoint = endPoint;
            }

            public HttpMethod Method { get; }

            public string EndPoint { get; }

            public IList<KeyValuePair<string, string>> Parameters { get; } = new List<KeyValuePair<string, string>>();

            public void AddParameter(string name, string value) => Parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        private class RestResponse : IRestResponse
        {
            public HttpStatusCode StatusCode { get; set; }

            public string Content { get; set; }
        }
    }
}
