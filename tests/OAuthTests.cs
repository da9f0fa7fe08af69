/*
 * Each test builds an OAuthConfig from the library's example appsettings.json through
 * Program.ReadConfig, with the token type overlaid. It then points the URLs at fixture.OAuthUrl
 * and gets an IOAuth from the IOAuthFactory resolved through DependencyFactory. Results are
 * checked against the OAuth server's own record: Issued for tokens it handed out and Refreshes for
 * refresh calls.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Example;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Exception;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Braroro.Elvovia.TC.Tests
{
    /// <summary>
    /// RestOAuth2 (003) as its example joins it, against the OAuth stand-in.
    /// </summary>
    public class OAuthTests : IClassFixture<StandInsFixture>
    {
        private readonly StandInsFixture fixture;
        private readonly IConfiguration configuration;

        public OAuthTests(StandInsFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so each test reads the example file
            // afresh.
            configuration = new ConfigurationBuilder().AddJsonFile(Path.Combine(StandInsFixture.Root, "003_BraroroElvoviaTCLibsRestOAuth2", "example", "appsettings.json")).Build();
        }

        private OAuthConfig Config(TokenType tokenType)
        {
            // The in-memory source is added last, so its OAuth:TokenType overrides the value in
            // the example file.
            var settings = new ConfigurationBuilder().AddConfiguration(configuration)
                .AddInMemoryCollection(new[] { new System.Collections.Generic.KeyValuePair<string, string>("OAuth:TokenType", tokenType.ToString()) }).Build();
            var config = Program.ReadConfig(settings);
            config.AuthenticateUrl = config.AuthenticateUrl?.Replace("http://127.0.0.1:5103/", fixture.OAuthUrl);
            config.AccessTokenUrl = config.AccessTokenUrl.Replace("http://127.0.0.1:5103/", fixture.OAuthUrl);
            config.RefreshTokenUrl = config.RefreshTokenUrl?.Replace("http://127.0.0.1:5103/", fixture.OAuthUrl);
            return config;
        }

        private IOAuth GetOAuth(OAuthConfig config)
            => DependencyFactory.Instance.CreateResolver(configuration).Resolve<IOAuthFactory>().GetOAuth(config);

        [Theory]
        [InlineData(TokenType.OMNIA_SERVER)]
        [InlineData(TokenType.EAMS)]
        [InlineData(TokenType.GIS)]
        public async Task Token_IsIssuedByTheServer_AndOpensTheProtectedResource(TokenType tokenType)
        {
            var oAuth = GetOAuth(Config(tokenType));

            var token = await oAuth.GetAccessTokenAsync();
            Assert.True(fixture.OAuth.Issued(token));
            // A second call must return the cached token rather than ask for a new one.
            Assert.Equal(token, await oAuth.GetAccessTokenAsync());

            var request = await oAuth.GetOAuthRestAsync();
            request.Method = HttpMethod.Get;
            request.EndPoint = fixture.OAuthUrl + "resource";
            // The token must open the server's protected resource; this checks only the status
            // code.
            Assert.Equal(HttpStatusCode.OK, (await request.SendRequest(10)).StatusCode);
        }

        [Fact]
        public async Task EamsToken_IsReused_ThenRefreshedOnceTimeRetriveTokenHasPassed()
        {
            var config = Config(TokenType.EAMS);
            // Task.Delay(1100) below is meant to outlast a TimeRetriveToken of 1; after it, the
            // third call must differ and raise Refreshes by exactly one.
            config.TimeRetriveToken = 1;
            var oAuth = GetOAuth(config);
            var refreshes = fixture.OAuth.Refreshes;

            var token = oAuth.GetAccessToken();
            Assert.Equal(token, oAuth.GetAccessToken());
            await Task.Delay(1100);
            var refreshed = oAuth.GetAccessToken();

            Assert.NotEqual(token, refreshed);
            Assert.True(fixture.OAuth.Issued(refreshed));
            Assert.Equal(refreshes + 1, fixture.OAuth.Refreshes);
        }

        [Fact]
        public async Task EamsToken_KeepsReservedCharactersOfTheRedirectUri()
        {
            var config = Config(TokenType.EAMS);
            // The query string with ? and & must reach the server unchanged; Issued then confirms
            // that the server accepted the request.
            config.RedirectUri = "http://127.0.0.1/callback?from=tc&step=1";

            Assert.True(fixture.OAuth.Issued(await GetOAuth(config).GetAccessTokenAsync()));
        }

        [Fact]
        public void GetAccessToken_ReturnsToACallerWhoseSynchronizationContextIsBlocked()
        {
            var oAuth = GetOAuth(Config(TokenType.GIS));
            string token = null;
            // The worker thread installs BlockedContext before the synchronous call. If
            // GetAccessToken resumed on the captured context, its continuation would be dropped
            // and Join would time out after ten seconds. IsBackground lets the process exit even
            // if the thread hangs.
            var caller = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new BlockedContext());
                token = oAuth.GetAccessToken();
            }) { IsBackground = true };
            caller.Start();

            Assert.True(caller.Join(TimeSpan.FromSeconds(10)) && fixture.OAuth.Issued(token));
        }

        [Theory]
        [InlineData(TokenType.OMNIA_SERVER)]
        [InlineData(TokenType.EAMS)]
        [InlineData(TokenType.GIS)]
        public async Task RejectedSecret_ThrowsOAuthResponseException(TokenType tokenType)
        {
            var config = Config(tokenType);
            config.ClientSecretId = StandInsFixture.WrongSecret;
            // For GIS the password is also set to WrongSecret, so that neither credential is
            // accepted.
            if (tokenType == TokenType.GIS)
            {
                config.Password = StandInsFixture.WrongSecret;
            }

            await Assert.ThrowsAsync<OAuthResponseException>(() => GetOAuth(config).GetAccessTokenAsync());
        }

        /// <summary>The context of a caller that blocks its own thread: work posted to it never runs.</summary>
        private class BlockedContext : SynchronizationContext
        {
            /// <summary>
            /// Post discards the callback, so any continuation queued to this context never runs.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }
    }
}
