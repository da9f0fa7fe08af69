/*
 * Public entry point that returns tokens, or requests carrying a token, for one IOAuthConfig. On
 * first use it picks a strategy from config.TokenType and keeps it, so the token cache lives in
 * that strategy for the life of this instance. GetOAuthRestAsync prepares a POST to AccessTokenUrl
 * and attaches the token either as a query parameter or as an Authorization header.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Implementation;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2
{
    /// <summary>
    /// The class is used to get information about the creation of an OAuth2 connection.
    /// </summary>
    public class OAuth : IOAuth
    {


        private readonly SemaphoreSlim executionLock = new SemaphoreSlim(1, 1);

        private readonly IOAuthConfig config;
        private readonly IOAuthRestFactory restFactory;
        private readonly ICrypter crypter;

        /// <summary>
        /// Created lazily by ExecuteGetAccessToken, so an unsupported TokenType fails on the first
        /// token request rather than in the constructor.
        /// </summary>
        private OAuthImplementation oAuth;



        /// <summary>
        /// The constructor requires 3 parameters
        /// </summary>
        /// <param name="config">Class to set global settings</param>
        /// <param name="restFactory">Factory to generate request with Http</param>
        public OAuth(IOAuthConfig config, IOAuthRestFactory restFactory, ICrypter crypter)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.restFactory = restFactory ?? throw new ArgumentNullException(nameof(restFactory));
            this.crypter = crypter ?? throw new ArgumentNullException(nameof(crypter));
        }

        /// <inheritdoc/>
        public async Task<string> GetAccessTokenAsync(bool forceNewToken = false)
        {
            var accessToken = await ExecuteGetAccessToken(forceNewToken);

            return accessToken.Token;
        }

        /// <inheritdoc/>
        public string GetAccessToken(bool forceNewToken = false)
        {
            // Blocks the caller on the async path via Task.Run; failures surface wrapped in an
            // AggregateException from Result.
            return Task.Run(() => GetAccessTokenAsync(forceNewToken)).Result;
        }

        /// <inheritdoc/>
        public async Task<IOAuthRest> GetOAuthRestAsync(bool forceNewToken = false)
        {
            IOAuthRest request = restFactory.CreateRequest();
            request.Method = HttpMethod.Post;
            request.EndPoint = config.AccessTokenUrl;

            var accessToken = await ExecuteGetAccessToken(forceNewToken);

            // OMNIA_SERVER sends the token as a token query parameter; the other types send a
            // header built from TokenType and Token, for example Authorization: Bearer abc.
            if(config.TokenType == TokenType.OMNIA_SERVER)
            {
                request.AddParameter("token", accessToken.Token);
            }
            else
            {
                request.AddHeader("Authorization", $"{accessToken.TokenType} {accessToken.Token}");
            }

            return request;
        }

        internal async Task<AccessToken> ExecuteGetAccessToken(bool forceNewToken)
        {
            try
            {
                // This lock guards only the creation of oAuth, so concurrent first calls build a
                // single strategy; the token call below runs outside it and relies on the
                // strategy's own lock.
                await executionLock.WaitAsync();

                if (oAuth == null)
                {
                    oAuth = GetOAuthClass();
                }
            }
            finally
            {
                executionLock.Release();
            }

            return await oAuth.ExecuteGetAccessToken(forceNewToken);
        }

        private OAuthImplementation GetOAuthClass()
        {
            switch (config.TokenType)
            {
                case TokenType.OMNIA_SERVER:
                    return new OAuthOmniaServer(config, restFactory, crypter);
                case TokenType.EAMS:
                    return new OAuthEams(config, restFactory, crypter);
                case TokenType.GIS:
                    return new OAuthGis(config, restFactory, crypter);
                default:
                    // Any other TokenType value raises NotSupportedException naming it.
                    throw new NotSupportedException($"tokenType={config.TokenType} not managed");
            }
        }
    }
}
