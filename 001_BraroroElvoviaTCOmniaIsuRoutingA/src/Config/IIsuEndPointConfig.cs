/*
 * Extends the REST client configuration with a settable asynchronous-request flag.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config
{
    public interface IIsuEndPointConfig : IRestClientConfiguration
    {
        bool AsyncRequest { get; set; }
    }
}
