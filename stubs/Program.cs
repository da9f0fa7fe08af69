// Starts the stand-ins of the outside systems (SQL Server, ISU tracking API, Mireo routing,
// OAuth servers) on 127.0.0.1, with the ports and data of appsettings.json and data.json.
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.StandIns
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var settings = new ConfigurationBuilder().SetBasePath(Environment.CurrentDirectory).AddJsonFile("appsettings.json").AddCommandLine(args).Build();
            var data = StandInData.Load(settings["DataFile"]);

            var sqlPort = new SqlServerStandIn(settings.GetSection("SqlServer"), data).Start(settings.GetValue<int>("SqlServer:Port"));
            Console.WriteLine($"SQL Server stand-in: 127.0.0.1,{sqlPort}");
            Console.WriteLine($"ISU tracking API stand-in: {await new IsuApiStandIn(settings.GetSection("IsuApi"), data).StartAsync(settings.GetValue<int>("IsuApi:Port"))}");
            Console.WriteLine($"Mireo routing stand-in: {await new MireoStandIn(settings.GetSection("Mireo")).StartAsync(settings.GetValue<int>("Mireo:Port"))}");
            Console.WriteLine($"OAuth stand-in: {await new OAuthStandIn(settings.GetSection("OAuth")).StartAsync(settings.GetValue<int>("OAuth:Port"))}");

            await Task.Delay(Timeout.Infinite);
        }
    }
}
