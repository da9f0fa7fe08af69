using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Braroro.Elvovia.TC.StandIns
{
    /// <summary>
    /// Base of the HTTP stand-ins: one web application on 127.0.0.1.
    /// </summary>
    public abstract class WebStandIn
    {
        protected readonly IConfiguration settings;
        private WebApplication app;

        protected WebStandIn(IConfiguration settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>Starts listening on the port (0: any free one); returns the base address.</summary>
        public async Task<string> StartAsync(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            app = builder.Build();
            Map(app);
            await app.StartAsync();
            return app.Urls.First() + "/";
        }

        /// <summary>Stops listening.</summary>
        public Task StopAsync() => app.StopAsync();

        /// <summary>Maps the endpoints of the stand-in.</summary>
        protected abstract void Map(WebApplication app);
    }
}
