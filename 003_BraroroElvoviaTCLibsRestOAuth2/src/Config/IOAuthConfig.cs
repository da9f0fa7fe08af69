/*
 * Read-only view of the OAuth client settings: credentials, token and authorization endpoints,
 * client identity, timeouts, and extra headers and body items. IOAuthFactory.GetOAuth takes these
 * settings to build a client.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config
{
    public interface IOAuthConfig
    {
        string Username { get; }

        string Password { get; }

        string AccessTokenUrl { get; }

        string AuthenticateUrl { get; }

        string RefreshTokenUrl { get; }

        int TimeRetriveToken { get; }

        string RedirectUri { get; }

        string ResponseType { get; }

        int RestTimeout { get; }

        bool BypassHttps { get; }

        string ClientId { get; }

        string Scope { get; }

        string ClientSecretId { get; }

        /// <summary>
        /// Both lists may be null, because OAuthConfig leaves them unset unless assigned.
        /// </summary>
        IList<CustomHeader> CustomHeaders { get; }

        IList<CustomBody> CustomBodies { get; }

        TokenType TokenType { get; }
    }
}
