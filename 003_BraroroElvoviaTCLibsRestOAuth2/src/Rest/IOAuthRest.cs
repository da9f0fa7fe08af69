/*
 * Builds an HTTP request: set EndPoint and Method, add parameters, headers or data content, then
 * call SendRequest. A timeout of 0 and bypassHttps false apply when those arguments are omitted.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest
{
    public interface IOAuthRest
    {
        object Content { get; }

        string ContentType { get; }

        string EndPoint { get; set; }

        HttpMethod Method { get; set; }

        void AddParameter(string key, string value);


        void AddHeader(string key, string value);


        bool ClearParameters();

        bool ClearHeader();


        Task<HttpResponseMessage> SendRequest(int timeout = 0, bool bypassHttps = false);

        void AddDataContent(string contentType, object content);
    }
}
