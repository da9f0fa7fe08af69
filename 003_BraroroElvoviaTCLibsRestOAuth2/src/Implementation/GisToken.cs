/*
 * Shape of the GIS token reply; OAuthGis reads Token and treats Expires as Unix milliseconds to
 * derive a lifetime.
 */
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Implementation
{
    internal class GisToken
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("expires")]
        public long Expires { get; set; }

        [JsonProperty("ssl")]
        public bool Ssl { get; set; }
    }
}
