/*
 * Factory producing an IOAuth instance from an IOAuthConfig settings object.
 */
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2
{
    public interface IOAuthFactory
    {
        IOAuth GetOAuth(IOAuthConfig oAuthConfig);
    }
}
