/*
 * Obtains and caches a token with the password grant, posting Username plus Password,
 * ClientSecretId and ClientId passed through the crypter, as a form to AccessTokenUrl. The JSON
 * reply is read as a KeyCloakToken, and only its access token and refresh_expires_in are kept, so
 * the base TokenIsExpired times the cache on the refresh lifetime. ExecuteGetAccessToken checks
 * once without the lock, then re-checks under the semaphore before fetching.
 */
using Newtonsoft.Json;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Exception;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Implementation
{
    internal class OAuthOmniaServer : OAuthImplementation
    {
        private DateTime? lastRefresh;
        private AccessToken accessToken;
        private readonly SemaphoreSlim executionLock = new SemaphoreSlim(1, 1);

        internal OAuthOmniaServer(IOAuthConfig config, IOAuthRestFactory restFactory, ICrypter crypter) 
            : base(config, restFactory, crypter)
        {

        }

        internal async override Task<AccessToken> ExecuteGetAccessToken(bool forceNewToken)
        {
            if (!TokenIsExpired(accessToken, lastRefresh) && !forceNewToken)
            {
                return accessToken;
            }

            try
            {
                await executionLock.WaitAsync();

                // Re-checked under the lock so queued callers reuse a token just fetched; there is
                // no refresh call, so an expired or forced token is fetched anew.
                if (!lastRefresh.HasValue || TokenIsExpired(accessToken, lastRefresh) || forceNewToken)
                {
                    accessToken = await GetToken();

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

        private async Task<AccessToken> GetToken()
        {
            IOAuthRest request = restFactory.CreateRequest();
            request.Method = HttpMethod.Post;
            request.EndPoint = config.AccessTokenUrl;

            var dictBody = new Dictionary<string, string>()
            {
                { "grant_type", "password" },
                { "username", config.Username },
                { "password", crypter.Decrypt(config.Password) },
                { "client_secret", crypter.Decrypt(config.ClientSecretId)},
                { "client_id", crypter.Decrypt(config.ClientId)}
            };

            if (config.CustomBodies != null && config.CustomBodies.Any())
            {                
                // Custom bodies are appended after the defaults and the last value per key wins,
                // so a custom grant_type or client_id replaces the default one; duplicate Names
                // among the custom bodies make ToDictionary throw ArgumentException.
                dictBody = dictBody.Concat(config.CustomBodies.ToDictionary(x => x.Name, x => x.Value)).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.Last().Value);
            }

            request.AddDataContent("application/x-www-form-urlencoded", dictBody);

            if (config.CustomHeaders != null)
            {
                foreach (var header in config.CustomHeaders)
                {
                    request.AddHeader(header.Name, header.Value);
                }
            }

            var response = await GetResponse(request);

            return GetResponseAccessToken(response);
        }

        private AccessToken GetResponseAccessToken(string value)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<KeyCloakToken>(value);

                // The refresh_expires_in seconds become RefreshTokenExpiresIn; if the reply omits
                // it, the value stays 0 and every call fetches a new token.
                return new AccessToken()
                {
                    Token = result.Token,
                    TokenType = "Bearer",
                    RefreshTokenExpiresIn = GetExpirationFromToken(result.RefreshTokenExpiresIn)
                };
            }
            catch (System.Exception ex)
            {

                throw new OAuthResponseException("error to deserialize from json", ex);
            }
        }

        private int GetExpirationFromToken(long value)
        {
            // Narrows back to int; KeyCloakToken already holds an int, so this conversion cannot
            // overflow.
            return Convert.ToInt32(value);
        }
    }
}
