using System.Collections.Generic;
using System.Net.Http;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Rest
{
    /// <summary>
    /// A request of an <see cref="IRestClient"/>.
    /// </summary>
    public interface IRestRequest
    {
        HttpMethod Method { get; }

        /// <summary>The path relative to the client's base address.</summary>
        string EndPoint { get; }

        IList<KeyValuePair<string, string>> Parameters { get; }

        /// <summary>Adds a query parameter.</summary>
        void AddParameter(string name, string value);
    }
}
