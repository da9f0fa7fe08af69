using System.Net;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Rest
{
    /// <summary>
    /// The reply to an <see cref="IRestRequest"/>.
    /// </summary>
    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }

        string Content { get; }
    }
}
