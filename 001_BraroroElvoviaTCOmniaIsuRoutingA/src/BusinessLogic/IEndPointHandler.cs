/*
 * Contract for one endpoint: build a request from a client and endpoint string, then parse the
 * response into RouteData.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.DataModels;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.BusinessLogic
{
    public interface IEndPointHandler
    {
        IRestRequest CreateRequest(IRestClient client, string endPoint);

        RouteData ParseResponse(IRestResponse response);
    }
}
