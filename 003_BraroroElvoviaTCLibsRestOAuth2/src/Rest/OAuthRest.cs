/*
 * Collects the parts of one HTTP request (method, endpoint, query parameters, headers and a body)
 * and sends it with SendRequest. Each send builds a fresh HttpRequestMessage and HttpClient:
 * parameters become a URL-encoded query string, headers are copied onto the message, and the body
 * becomes byte, string or form-encoded content. The caller owns the returned response and must
 * dispose it.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest
{
    internal class OAuthRest : IOAuthRest
    {
        private readonly Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// Keyed by name, so AddParameter or AddHeader with a name already present throws
        /// ArgumentException from Dictionary.Add.
        /// </summary>
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();


        public HttpMethod Method { get; set; }

        public string EndPoint { get; set; }

        public string ContentType { get; private set; }

        public object Content { get; private set; }

        public void AddParameter(string key, string value)
        {
            parameters.Add(key, value);
        }

        public void AddHeader(string key, string value)
        {
            headers.Add(key, value);
        }

        public bool ClearParameters()
        {
            parameters.Clear();

            // Always true after Clear; the return value carries no failure signal.
            return !parameters.Any();
        }

        public bool ClearHeader()
        {
            headers.Clear();

            return !headers.Any();
        }

        public async Task<HttpResponseMessage> SendRequest(int timeout = 0, bool bypassHttps = false)
        {
            // The message and client are disposed when this method returns, after SendAsync has
            // completed; a timeout of 0 means no limit, otherwise the value is whole seconds.
            using var request = CreateHttpRequestMessage();
            using var httpClient = GetClient(timeout, bypassHttps);

            return await httpClient.SendAsync(request);
        }

        public void AddDataContent(string contentType, object content)
        {
            // Only string, byte[] and Dictionary<string, string> bodies are accepted; any other
            // type, or null, raises InvalidOperationException.
            if(content is string || content is byte[] || content is Dictionary<string, string>)
            {
                ContentType = contentType;
                Content = content;

                return;
            }

            throw new InvalidOperationException("invalid type object content");
        }

        private HttpRequestMessage CreateHttpRequestMessage()
        {
            // The query string is built only when parameters exist; otherwise EndPoint is used as
            // is.
            string endPoint = parameters.Any() ? CreateEndPointWithParameters() : EndPoint; 

            var request = new HttpRequestMessage(Method, endPoint);

            foreach(var header in headers)
            {
                request.Headers.Add(header.Key, header.Value);   
            }

            if(Content != null)
            {
                request.Content = CreateHttpContent();
            }

            return request;
        }

        private string CreateEndPointWithParameters()
        {
            if (string.IsNullOrEmpty(EndPoint))
            {
                throw new ArgumentNullException(nameof(EndPoint));
            }
                
            StringBuilder endPoint = new StringBuilder(EndPoint);
            endPoint.Append("?");

            int count = 0;
            // Example: EndPoint /auth with scope = read write and client_id = c gives
            // /auth?scope=read+write&client_id=c, since WebUtility.UrlEncode turns spaces into +.
            foreach(var parameter in parameters)
            {
                if(count > 0)
                {
                    endPoint.Append("&");
                }

                endPoint.Append(WebUtility.UrlEncode(parameter.Key));
                endPoint.Append("=");
                endPoint.Append(WebUtility.UrlEncode(parameter.Value));

                count++;
            }

            return endPoint.ToString();
        }

        private HttpClientHandler GetHandler(bool bypassHttps)
        {
            var handler = new HttpClientHandler();

            if (bypassHttps)
            {
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                // Server certificates are then judged by SslBypass.RemoteCertificateValidation
                // instead of the default validation.
                handler.ServerCertificateCustomValidationCallback = SslBypass.RemoteCertificateValidation;
            }

            return handler;
        }

        private HttpClient GetClient(int timeout, bool bypassHttps)
        {
            // Example: a timeout of 30 gives a 30-second limit, while 0 maps to
            // Timeout.InfiniteTimeSpan.
            return new HttpClient(GetHandler(bypassHttps)) { Timeout = (timeout == 0) ? Timeout.InfiniteTimeSpan : new TimeSpan(0, 0, timeout) };            
        }

        private HttpContent CreateHttpContent()
        {
            if(Content is byte[] value)
            {
                // Byte arrays are sent as ByteArrayContent, which does not apply ContentType.
                return new ByteArrayContent(value);
            }

            return ReadFromData();            
        }

        private HttpContent ReadFromData()
        {
            if(Content is string strValue)
            {
                return new StringContent(strValue, encoding, ContentType);
            }

            var dictValue = Content as Dictionary<string, string>;

            if(dictValue == null)
            {
                throw new InvalidOperationException("wrong cast");
            }

            StringBuilder builder = new StringBuilder();

            var count = 0;

            // Form encoding: { grant_type: refresh_token, code: a/b } becomes
            // grant_type=refresh_token&code=a%2Fb; a null value encodes to nothing, leaving key=.
            foreach (KeyValuePair<string, string> valuePair in dictValue)
            {
                if (count > 0)
                {
                    builder.Append("&");
                }

                builder.Append(WebUtility.UrlEncode(valuePair.Key));
                builder.Append("=");
                builder.Append(WebUtility.UrlEncode(valuePair.Value));

                count++;
            }

            // StringContent sets the Content-Type from ContentType with a charset of utf-8.
            return new StringContent(builder.ToString(), encoding, ContentType);
        }
    }
}
