/*
 * Holds a token endpoint's JSON reply, mapped by Newtonsoft.Json attributes. Both lifetimes are
 * treated as seconds, and TokenIsExpired counts RefreshTokenExpiresIn from the last refresh.
 */
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2
{
    
    internal class AccessToken
    {
        [JsonProperty("token_type")]
        internal string TokenType { get; set; }

        [JsonProperty("access_token")]
        internal string Token { get; set; }

        [JsonProperty("expires_in")]
        internal int ExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        internal string RefreshToken { get; set; }

        [JsonProperty("refresh_token_expires_in")]
        internal int RefreshTokenExpiresIn { get; set; }
    }
}
