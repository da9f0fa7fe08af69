/*
 * Base for the token strategies. It holds the shared config, request factory and crypter, sends a
 * prepared request, and judges expiry from the stored refresh-token lifetime. Subclasses supply
 * ExecuteGetAccessToken and keep their own token state.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Exception;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest;
using System.Net.Http;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Implementation
{
    internal abstract class OAuthImplementation
    {
        internal readonly IOAuthConfig config;
        internal readonly IOAuthRestFactory restFactory;
        internal readonly ICrypter crypter;

        internal OAuthImplementation(IOAuthConfig config, IOAuthRestFactory restFactory, ICrypter crypter)
        {
            this.config = config ?? throw new System.ArgumentNullException(nameof(config));
            this.restFactory = restFactory ?? throw new System.ArgumentNullException(nameof(restFactory));
            this.crypter = crypter ?? throw new System.ArgumentNullException(nameof(crypter));
        }
        internal abstract Task<AccessToken> ExecuteGetAccessToken(bool forceNewToken);

        internal async Task<string> GetResponse(IOAuthRest request)
        {
            string result = null;
            // The response is disposed when this method ends, so the body is read here; a
            // non-success status leaves result null and raises OAuthResponseException carrying the
            // status code.
            using var response = await request.SendRequest(config.RestTimeout, config.BypassHttps);
            if (response.IsSuccessStatusCode)
            {
                result = await response.Content.ReadAsStringAsync();
            }

            if (result == null)
            {
                throw new OAuthResponseException("content not found ", response.StatusCode);
            }

            return result;
        }

        internal bool TokenIsExpired(AccessToken accessToken, System.DateTime? lastRefresh)
        {
            if (accessToken == null || !lastRefresh.HasValue)
            {
                return true;
            }

            // Expired from the moment lastRefresh plus RefreshTokenExpiresIn seconds is reached: a
            // refresh at T with 300 is expired at T+300 s and later, and 0 means expired
            // immediately.
            return lastRefresh.Value.AddSeconds(accessToken.RefreshTokenExpiresIn) <= System.DateTime.Now;
        }
    }
}
