/*
 * The member names match the OAuth 2.0 grant_type values for authorization code and refresh.
 */
namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2
{
    enum GrantType
    {
        authorization_code,
	    refresh_token
    }
}
