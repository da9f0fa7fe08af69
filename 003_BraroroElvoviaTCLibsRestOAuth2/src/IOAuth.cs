/*
 * Token access in three forms: a synchronous string, an asynchronous string, or an IOAuthRest
 * request. Each takes forceNewToken, which defaults to false.
 */
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest;
using System.Net.Http;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2
{
    public interface IOAuth 
    {
        string GetAccessToken(bool forceNewToken=false);

        Task<string> GetAccessTokenAsync(bool forceNewToken=false);

        Task<IOAuthRest> GetOAuthRestAsync(bool forceNewToken=false);
    }
}
