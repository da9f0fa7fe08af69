using System;
using System.Net.Http;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Rest
{
    /// <summary>
    /// Client of one REST service.
    /// </summary>
    public interface IRestClient
    {
        /// <summary>Creates a request for an endpoint of the service.</summary>
        IRestRequest CreateRequest(HttpMethod method, string endPoint);

        /// <summary>Sends a request and returns its reply, whatever its status.</summary>
        IRestResponse SendRequest(IRestRequest request);

        /// <summary>Reads an endpoint; false when it fails or answers an error status.</summary>
        bool TryReadAsString(string endPoint, out string content, out Exception exception);
    }
}
