// Stand-in for the OAuth servers (sign-in services that can't be had here): the token endpoints of
// the Keycloak-style password grant, of EAMS (authorize, code, refresh) and of GIS generateToken,
// each checking the client, user and secrets of its settings (and EAMS the redirect_uri of the code),
// and one protected resource that answers only a token handed out here.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.StandIns
{
    /// <summary>
    /// OAuth stand-in: omnia/token, eams/authorize, eams/token, eams/refresh, gis/generateToken and
    /// resource.
    /// </summary>
    public class OAuthStandIn : WebStandIn
    {
        private readonly ConcurrentDictionary<string, string> accessTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> refreshTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> codes = new ConcurrentDictionary<string, string>();
        private int refreshes;

        public OAuthStandIn(IConfiguration settings) : base(settings)
        {
        }

        /// <summary>The EAMS tokens given for a refresh token.</summary>
        public int Refreshes => refreshes;

        /// <summary>Whether the access token was handed out here.</summary>
        public bool Issued(string token) => token != null && accessTokens.ContainsKey(token);

        protected override void Map(WebApplication app)
        {
            var user = settings["Username"];
            // Tokens never expire in this stub. Here expires_in and expires are only reported, and
            // Issued accepts any token ever handed out, whereas a real OAuth server refuses
            // expired ones.
            var tokenSeconds = settings.GetValue<int>("TokenSeconds");
            var refreshSeconds = settings.GetValue<int>("RefreshSeconds");
            // In this stub every refusal is the same 401 with invalid_grant, whatever the cause. A
            // real OAuth server answers a bad client with invalid_client and a malformed request
            // with a 400.
            var refused = Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status401Unauthorized);

            app.MapPost("/omnia/token", (HttpRequest request) =>
            {
                var form = request.Form;
                if (form["grant_type"] != "password" || form["client_id"] != settings["ClientId"] || !ValidSecret(form) || form["username"] != user || form["password"] != settings["Password"])
                {
                    return refused;
                }
                return Results.Json(new { access_token = Issue(accessTokens), token_type = "Bearer", expires_in = tokenSeconds, refresh_token = Issue(refreshTokens), refresh_expires_in = refreshSeconds });
            });

            app.MapGet("/eams/authorize", (HttpRequest request, string client_id, string response_type, string redirect_uri) =>
            {
                var basic = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{settings["Password"]}"));
                if (request.Headers.Authorization != $"Basic {basic}" || client_id != settings["ClientId"] || response_type != "code")
                {
                    return refused;
                }
                var code = Issue(codes);
                codes[code] = redirect_uri;
                return Results.Json(new { code });
            });

            app.MapPost("/eams/token", (HttpRequest request) =>
                request.Form["grant_type"] == "authorization_code" && ValidSecret(request.Form) && codes.TryRemove(request.Form["code"].ToString(), out var redirectUri) && redirectUri == request.Form["redirect_uri"]
                    ? EamsToken(tokenSeconds, refreshSeconds)
                    : refused);

            app.MapPost("/eams/refresh", (HttpRequest request) =>
            {
                if (request.Form["grant_type"] != "refresh_token" || !ValidSecret(request.Form) || !refreshTokens.TryRemove(request.Form["refresh_token"].ToString(), out _))
                {
                    return refused;
                }
                Interlocked.Increment(ref refreshes);
                return EamsToken(tokenSeconds, refreshSeconds);
            });

            app.MapPost("/gis/generateToken", (HttpRequest request) =>
                request.Form["username"] == user && request.Form["password"] == settings["Password"] && request.Form["client"] == "referer"
                    ? Results.Json(new { token = Issue(accessTokens), expires = DateTimeOffset.UtcNow.AddSeconds(tokenSeconds).ToUnixTimeMilliseconds(), ssl = false })
                    : refused);

            app.Map("/resource", (HttpRequest request) =>
            {
                var header = request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ") ? header.Substring(7) : request.Query["token"].ToString();
                return Issued(token)
                    ? Results.Json(new { message = $"Hello {accessTokens[token]}, this is the protected resource" })
                    : Results.Json(new { error = "invalid_token" }, statusCode: StatusCodes.Status401Unauthorized);
            });
        }

        private bool ValidSecret(IFormCollection form) => form["client_secret"] == settings["ClientSecret"];

        private IResult EamsToken(int tokenSeconds, int refreshSeconds)
            => Results.Json(new { token_type = "Bearer", access_token = Issue(accessTokens), expires_in = tokenSeconds, refresh_token = Issue(refreshTokens), refresh_token_expires_in = refreshSeconds });

        private string Issue(ConcurrentDictionary<string, string> store)
        {
            var value = Guid.NewGuid().ToString("N");
            store[value] = settings["Username"];
            return value;
        }
    }
}
