/*
 * Mutable settings object implementing IOAuthConfig, filled through property setters and handed to
 * IOAuthFactory.GetOAuth as that interface. Only ResponseType ("code") and Scope ("read") get
 * explicit defaults.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config
{
    public class OAuthConfig : IOAuthConfig
    {

        public string Username { get; set; }
        public string Password { get; set; }
        public string ResponseType { get; set; } = "code";
        public string AccessTokenUrl { get; set; }
        public string AuthenticateUrl { get; set; }
        public string RefreshTokenUrl { get; set; }
        public int TimeRetriveToken { get; set; }
        public string RedirectUri { get; set; }
        public string Scope { get; set; } = "read";
        public int RestTimeout { get; set; }
        public string ClientId { get; set; }
        public string ClientSecretId { get; set; }
        /// <summary>
        /// These lists stay null until assigned; unset ints are 0, BypassHttps is false, and
        /// TokenType is OMNIA_SERVER.
        /// </summary>
        public IList<CustomHeader> CustomHeaders { get; set; }
        public IList<CustomBody> CustomBodies { get; set; }


        public bool BypassHttps { get; set; }
        public TokenType TokenType { get; set; }
    }
}
