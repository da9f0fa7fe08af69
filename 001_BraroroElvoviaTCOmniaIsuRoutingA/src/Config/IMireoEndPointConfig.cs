/*
 * Adds settable routing query options to the endpoint configuration, which also brings the
 * asynchronous-request flag and the REST client settings.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config
{
    public interface IMireoEndPointConfig : IIsuEndPointConfig
    {
        string Geometries { get; set; }
        string Language { get; set; }
        bool Alternatives { get; set; }
        bool Steps { get; set; }
        string Overview { get; set; }
    }
}
