using Braroro.Elvovia.Libs.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting
{
    /// <summary>
    /// Registers background services.
    /// </summary>
    public static class ServiceHostingExtensions
    {
        /// <summary>Registers a service that the host starts and stops.</summary>
        public static void RegisterService<TService>(this IDependencyFactory factory) where TService : class, IHostedService
            => factory.Services.AddHostedService<TService>();
    }
}
