using System.Threading.Tasks;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.Libs.IO;
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Braroro.Elvovia.TC.Libs.MicroserviceChassis
{
    /// <summary>
    /// ASP.NET Core host of a service: appsettings.json, the factory's registrations, the hosted
    /// services and the controllers of the factory's assembly.
    /// </summary>
    public static class ServiceProgram
    {
        /// <summary>Runs the service until it is stopped.</summary>
        public static async Task Main(IDependencyFactory factory, string[] args)
            => await CreateHost(factory, args).RunAsync();

        /// <summary>Builds the host of the service.</summary>
        public static WebApplication CreateHost(IDependencyFactory factory, string[] args)
        {
            // Builds an ASP.NET Core web application from a dependency factory. The factory's
            // registrations are copied into the builder, the library's shared services are added,
            // and the controllers of the factory's assembly are mapped. Main builds the
            // application and runs it until shutdown.
            var builder = WebApplication.CreateBuilder(args);
            foreach (var service in factory.Services)
            {
                builder.Services.Add(service);
            }
            // The resolver gets the builder's collection, so building types with supplied
            // constructor values sees the same registrations as the provider.
            builder.Services.AddSingleton<IDependencyResolver>(provider => new DependencyResolver(provider, builder.Services));
            // These come after the factory's copies, so they win a single resolve of the same
            // interface, while an enumerable resolve returns both. Crypter throws on first resolve
            // if Crypter:Key is not configured.
            builder.Services.AddSingleton<ICrypter, Crypter>();
            builder.Services.AddSingleton<IFileHelper, FileHelper>();
            builder.Services.AddSingleton<IJsonSerializer, JsonSerializer>();
            builder.Services.AddSingleton<IMapperResolver, MapperResolver>();
            builder.Services.AddTransient<IRestClient, RestClient>();
            // Adds the factory's assembly as an application part so its controllers are
            // discovered.
            builder.Services.AddControllers().AddApplicationPart(factory.GetType().Assembly);

            var app = builder.Build();
            app.MapControllers();
            return app;
        }
    }
}
