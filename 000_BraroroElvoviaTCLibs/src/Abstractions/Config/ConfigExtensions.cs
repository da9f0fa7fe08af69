using Braroro.Elvovia.Libs.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Config
{
    /// <summary>
    /// Registers settings classes bound from the configuration section named after the class.
    /// </summary>
    public static class ConfigExtensions
    {
        /// <summary>Registers one instance of <typeparamref name="TConfig"/> as <typeparamref name="TInterface"/>.</summary>
        public static void RegisterConfig<TInterface, TConfig>(this IDependencyFactory factory)
            where TInterface : class where TConfig : class, TInterface, new()
        {
            factory.Services.AddSingleton(provider => provider.GetRequiredService<IConfiguration>().GetSection(typeof(TConfig).Name).Get<TConfig>() ?? new TConfig());
            factory.Services.AddSingleton<TInterface>(provider => provider.GetRequiredService<TConfig>());
        }

        /// <summary>Registers one instance of <typeparamref name="TConfig"/> as both interfaces.</summary>
        public static void RegisterConfig<TInterface1, TInterface2, TConfig>(this IDependencyFactory factory)
            where TInterface1 : class where TInterface2 : class where TConfig : class, TInterface1, TInterface2, new()
        {
            factory.RegisterConfig<TInterface1, TConfig>();
            factory.Services.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TConfig>());
        }
    }
}
