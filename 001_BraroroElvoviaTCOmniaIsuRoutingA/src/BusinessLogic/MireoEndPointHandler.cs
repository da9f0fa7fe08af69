using System;
using System.Net.Http;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.DataModels;
using Newtonsoft.Json.Linq;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.BusinessLogic
{
    /// <summary>
    /// Requests and replies of the Mireo routing service.
    /// </summary>
    public class MireoEndPointHandler : IEndPointHandler
    {
        private readonly IAdapterConfig config;

        public MireoEndPointHandler(IAdapterConfig config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>
        /// A GET of the endpoint with the query options of the routing settings.
        /// </summary>
        public IRestRequest CreateRequest(IRestClient client, string endPoint)
        {
            var request = client.CreateRequest(HttpMethod.Get, endPoint);
            request.AddParameter("geometries", config.MireoRest.Geometries);
            request.AddParameter("language", config.MireoRest.Language);
            request.AddParameter("alternatives", config.MireoRest.Alternatives.ToString().ToLowerInvariant());
            request.AddParameter("steps", config.MireoRest.Steps.ToString().ToLowerInvariant());
            request.AddParameter("overview", config.MireoRest.Overview);
            return request;
        }

        /// <summary>
        /// Distance and duration of the first route; null when the reply has no route.
        /// </summary>
        public RouteData ParseResponse(IRestResponse response)
        {
            var route = JObject.Parse(response.Content)["routes"]?.First;
            return route == null ? null : new RouteData { Distance = route.Value<double>("distance"), Duration = route.Value<double>("duration") };
        }
    }
}
