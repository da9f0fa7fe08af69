/*
 * Factory whose single method, CreateRequest, returns an IOAuthRest request builder.
 */
using System.Net.Http;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest
{
    public interface IOAuthRestFactory
    {
        IOAuthRest CreateRequest();
    }
}
