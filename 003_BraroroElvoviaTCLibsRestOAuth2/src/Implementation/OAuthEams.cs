/*
 * Obtains and caches an authorization-code token. Authenticate calls AuthenticateUrl with Basic
 * credentials and reads back a code, GetToken trades that code for a token, and RefreshToken
 * renews the token with its refresh token. ExecuteGetAccessToken chooses among these paths using
 * two clocks measured from lastRefresh: past the refresh-token lifetime it fetches a new code, and
 * past the access-token lifetime it only refreshes. The semaphore keeps concurrent callers from
 * starting overlapping exchanges.
 */
using Newtonsoft.Json;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Exception;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Implementation
{
    internal class OAuthEams : OAuthImplementation
    {
        /// <summary>
        /// Time of the last successful fetch or refresh; it stays null until the first one, which
        /// makes TokenIsExpired report true.
        /// </summary>
        private DateTime? lastRefresh;
        private AccessToken accessToken;
        /// <summary>
        /// Serializes the fetch and refresh paths so only one caller at a time updates accessToken
        /// and lastRefresh.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim executionLock = new System.Threading.SemaphoreSlim(1, 1);

        internal OAuthEams(IOAuthConfig config, IOAuthRestFactory restFactory, ICrypter crypter) 
            : base(config, restFactory, crypter)
        {

        }

        internal async override Task<AccessToken> ExecuteGetAccessToken(bool forceNewToken)
        {
            // Lock-free fast path. TokenIsExpired comes first because it returns true when
            // lastRefresh is null, and the && then skips TokenIsValid, which reads
            // lastRefresh.Value.
            if (!TokenIsExpired(accessToken, lastRefresh) && TokenIsValid() && !forceNewToken)
            {
                return accessToken;
            }

            try
            {
                await executionLock.WaitAsync();

                // Checked again under the lock, since another caller may have renewed the token
                // while this one waited; a forced call still renews.
                if (!lastRefresh.HasValue || TokenIsExpired(accessToken, lastRefresh) || forceNewToken)
                {
                    var code = await Authenticate();

                    accessToken = await GetToken(code);

                    lastRefresh = DateTime.Now;

                    return accessToken;
                }
                else if (!TokenIsValid())
                {
                    // The refresh token is still alive but the access lifetime is used up. Example
                    // with TimeRetriveToken 0, ExpiresIn 3600 and RefreshTokenExpiresIn 86400:
                    // from 3600 s after lastRefresh this branch refreshes, and from 86400 s the
                    // branch above re-authenticates instead.
                    accessToken = await RefreshToken(accessToken.RefreshToken);

                    lastRefresh = DateTime.Now;

                    return accessToken;
                }
                 
                return accessToken;
            }
            finally
            {
                executionLock.Release();
            }
        }
        private async Task<string> Authenticate()
        {
            IOAuthRest request = restFactory.CreateRequest();
            request.Method = HttpMethod.Get;
            request.EndPoint = config.AuthenticateUrl;             
            request.AddParameter("redirect_uri", config.RedirectUri);
            request.AddParameter("response_type", config.ResponseType);
            request.AddParameter("scope", config.Scope);
            
            request.AddParameter("client_id", crypter.Decrypt(config.ClientId));
            request.AddHeader("Authorization", CreateAuthorization());

            var response = await GetResponse(request);

            // The reply is read as a JSON object with string values; a missing code key raises
            // OAuthException.
            if (JsonConvert.DeserializeObject<Dictionary<string, string>>(response).TryGetValue("code", out string value))
            {
                return value;
            }

            throw new OAuthException("Authenticate code not found");
        }

        private async Task<AccessToken> GetToken(string code)
        {
            IOAuthRest request = restFactory.CreateRequest();
            request.Method = HttpMethod.Post;
            request.EndPoint = config.AccessTokenUrl;

            var dictBody = new Dictionary<string, string>()
            {
                { "redirect_uri",  config.RedirectUri},
                { "client_secret", crypter.Decrypt(config.ClientSecretId)},
                { "code", code},
                { "grant_type",  GrantType.authorization_code.ToString()}
            };

            request.AddDataContent("application/x-www-form-urlencoded", dictBody);

            if (config.CustomHeaders != null)
            {
                foreach (var header in config.CustomHeaders)
                {
                    request.AddHeader(header.Name, header.Value);
                }
            }

            return await GetResponseAccessToken(request);
        }

        private async Task<AccessToken> RefreshToken(string refreshToken)
        {
            IOAuthRest request = restFactory.CreateRequest();
            request.Method = HttpMethod.Post;
            request.EndPoint = config.RefreshTokenUrl;

            var dictBody = new Dictionary<string, string>()
            {
                { "grant_type",  GrantType.refresh_token.ToString()},                
                { "client_secret", crypter.Decrypt(config.ClientSecretId)},
                { "refresh_token", refreshToken}
            };

            request.AddDataContent("application/x-www-form-urlencoded", dictBody);

            if (config.CustomHeaders != null)
            {
                foreach (var header in config.CustomHeaders)
                {
                    request.AddHeader(header.Name, header.Value);
                }
            }

            // GetResponseAccessToken turns any failure, including a non-success status, unreadable
            // JSON or missing fields, into OAuthResponseException, so each of those falls back to
            // a full authenticate and code exchange.
            try
            {
                return await GetResponseAccessToken(request);

            }
            catch(OAuthResponseException)
            {
                // in case of exception try to Authenticate
                var code = await Authenticate();

                return await GetToken(code);
            }

        }
        
        private bool TokenIsValid()
        {
            // Access-token lifetime in seconds: config.TimeRetriveToken when it is non-zero,
            // otherwise the server's expires_in. Callers only reach this once lastRefresh has a
            // value.
            return DateTime.Now < lastRefresh.Value.AddSeconds((config.TimeRetriveToken == 0) ? accessToken.ExpiresIn : config.TimeRetriveToken);
        }

        /// <summary>
        /// Manage authorization header content
        /// </summary>
        private string CreateAuthorization()
        {
            // Builds a Basic header from Username and the decrypted Password joined by a colon;
            // for example a and b give a:b, which encodes to Basic YTpi.
            StringBuilder builder = new StringBuilder();
            builder.Append("Basic ");

            var bytesUserName = Encoding.Default.GetBytes($"{config.Username}:{crypter.Decrypt(config.Password)}");
            
            builder.Append(Convert.ToBase64String(bytesUserName));

            return builder.ToString();
        }

        private async Task<AccessToken> GetResponseAccessToken(IOAuthRest request)
        {
            try
            {
                // GetResponse sits inside the try, so HTTP failures are wrapped too; a body that
                // deserializes to null makes CheckAccessToken fail and is wrapped the same way.
                var result = JsonConvert.DeserializeObject<AccessToken>(await GetResponse(request));

                CheckAccessToken(result);

                return result;
            }
            catch (System.Exception ex)
            {
                throw new OAuthResponseException("error to deserialize from json", ex);
            }
        }

        private void CheckAccessToken(AccessToken accessToken)
        {
            // A usable reply needs access_token, refresh_token and token_type; the exception
            // thrown here is rewrapped by the caller's catch.
            if(string.IsNullOrEmpty(accessToken.Token) || string.IsNullOrEmpty(accessToken.RefreshToken) || string.IsNullOrEmpty(accessToken.TokenType))
            {
                throw new OAuthResponseException();
            }
        }
    }
}
