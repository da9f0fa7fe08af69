using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis;
using Braroro.Elvovia.TC.StandIns;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Braroro.Elvovia.TC.Tests
{
    /// <summary>
    /// The stand-ins of stubs/, seeded from its data file, on free ports of 127.0.0.1.
    /// </summary>
    public sealed class StandInsFixture : IAsyncLifetime
    {
        /// <summary>An encrypted value that no stand-in accepts.</summary>
        public const string WrongSecret = "ca79de67b7d46440c2b9eb63eaaeaaf5:HfjuFHHlCuLPJggZNbsQ/Q==";

        public static readonly string Root = FindRoot(AppContext.BaseDirectory);

        public SqlServerStandIn Sql { get; private set; }
        public IsuApiStandIn Isu { get; private set; }
        public MireoStandIn Mireo { get; private set; }
        public OAuthStandIn OAuth { get; private set; }
        public int SqlPort { get; private set; }
        public string IsuUrl { get; private set; }
        public string MireoUrl { get; private set; }
        public string OAuthUrl { get; private set; }

        public async Task InitializeAsync()
        {
            var settings = ReadSettings();
            var data = ReadData();
            Sql = new SqlServerStandIn(settings.GetSection("SqlServer"), data);
            SqlPort = Sql.Start(0);
            Isu = new IsuApiStandIn(settings.GetSection("IsuApi"), data);
            IsuUrl = await Isu.StartAsync(0);
            Mireo = new MireoStandIn(settings.GetSection("Mireo"));
            MireoUrl = await Mireo.StartAsync(0);
            OAuth = new OAuthStandIn(settings.GetSection("OAuth"));
            OAuthUrl = await OAuth.StartAsync(0);
        }

        public async Task DisposeAsync()
        {
            Sql.Stop();
            await Isu.StopAsync();
            await Mireo.StopAsync();
            await OAuth.StopAsync();
        }

        /// <summary>
        /// Starts a service as its Program does, with its appsettings.json, on a free port, the
        /// database connections pointed at the stand-in and the given settings.
        /// </summary>
        public async Task<WebApplication> StartService(IDependencyFactory factory, string folder, params string[] settings)
        {
            var args = new[] { $"--contentRoot={Path.Combine(Root, folder, "src")}", "--urls=http://127.0.0.1:0" }
                .Concat(Enumerable.Range(0, 2).Select(i => $"--DatabaseConfig:Connections:{i}:Server=127.0.0.1,{SqlPort}"))
                .Concat(settings).ToArray();
            var app = ServiceProgram.CreateHost(factory, args);
            await app.StartAsync();
            return app;
        }

        /// <summary>The stand-ins' settings, read anew from stubs/, so a test may change its copy.</summary>
        public static IConfigurationRoot ReadSettings() => new ConfigurationBuilder().AddJsonFile(Path.Combine(Root, "stubs", "appsettings.json")).Build();

        /// <summary>The stand-ins' data, read anew from stubs/.</summary>
        public static StandInData ReadData() => StandInData.Load(Path.Combine(Root, "stubs", "data.json"));

        /// <summary>Waits up to ten seconds for the condition.</summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }

        private static string FindRoot(string directory)
            => File.Exists(Path.Combine(directory, "Security.slnx")) ? directory : FindRoot(Path.GetDirectoryName(directory));
    }
}
