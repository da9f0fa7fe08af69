using System;
using System.Net.Http;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Example
{
    /// <summary>
    /// Gets an access token of the configured kind and calls the protected resource with it.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var configuration = new ConfigurationBuilder().SetBasePath(Environment.CurrentDirectory).AddJsonFile("appsettings.json").AddCommandLine(args).Build();
            var oAuthConfig = ReadConfig(configuration);
            var oAuth = DependencyFactory.Instance.CreateResolver(configuration).Resolve<IOAuthFactory>().GetOAuth(oAuthConfig);

            Console.WriteLine($"{oAuthConfig.TokenType} access token: {await oAuth.GetAccessTokenAsync()}");

            var request = await oAuth.GetOAuthRestAsync();
            request.Method = HttpMethod.Get;
            request.EndPoint = configuration["ResourceUrl"];
            var response = await request.SendRequest(oAuthConfig.RestTimeout, oAuthConfig.BypassHttps);
            Console.WriteLine($"Protected resource: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        }

        /// <summary>
        /// The OAuth section, completed by the section named after its token kind (the URLs).
        /// </summary>
        public static OAuthConfig ReadConfig(IConfiguration configuration)
        {
            var oAuthConfig = new OAuthConfig();
            configuration.GetSection("OAuth").Bind(oAuthConfig);
            configuration.GetSection(oAuthConfig.TokenType.ToString()).Bind(oAuthConfig);
            return oAuthConfig;
        }
    }
}
