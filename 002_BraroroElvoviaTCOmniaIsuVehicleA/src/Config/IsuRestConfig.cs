/*
 * ISU endpoint settings that also serve as REST client configuration, so one object holds both the
 * base URL and the endpoint paths.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config
{
    /// <inheritdoc cref="IIsuRestConfig"/>
    public class IsuRestConfig : IIsuRestConfig, IRestClientConfiguration
    {
        public string BaseUrl { get; set; }

        public string EndPointLogin { get; set; }

        public string EndPointVehicles { get; set; }
    }
}
