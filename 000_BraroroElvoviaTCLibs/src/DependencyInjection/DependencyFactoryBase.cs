/*
 * Gives each derived factory a single instance, built lazily, whose OnInitialize fills Services
 * with registrations. That collection is later copied either into a web host by ServiceProgram or
 * into a standalone provider by CreateResolver. CreateResolver also adds the configuration and
 * wraps the provider in a DependencyResolver.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Braroro.Elvovia.Libs.DependencyInjection
{
    /// <summary>
    /// Base of a dependency factory: one instance, initialized on first use.
    /// </summary>
    /// <typeparam name="TDependencyFactory">The derived factory.</typeparam>
    public abstract class DependencyFactoryBase<TDependencyFactory> : IDependencyFactory
        where TDependencyFactory : DependencyFactoryBase<TDependencyFactory>, new()
    {
        /// <summary>
        /// Lazy with its default thread safety runs the constructor and OnInitialize once, even
        /// when several threads read Instance at the same time. An exception from OnInitialize is
        /// cached and thrown again on every later access.
        /// </summary>
        private static readonly Lazy<TDependencyFactory> instance = new Lazy<TDependencyFactory>(() =>
        {
            var factory = new TDependencyFactory();
            factory.OnInitialize();
            return factory;
        });

        /// <summary>The initialized factory.</summary>
        public static TDependencyFactory Instance => instance.Value;

        /// <inheritdoc/>
        public IServiceCollection Services { get; } = new ServiceCollection();

        /// <summary>Called when dependency factory is initialized.</summary>
        protected abstract void OnInitialize();

        /// <inheritdoc/>
        public void RegisterType<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
            => Services.AddTransient<TInterface, TImplementation>();

        /// <inheritdoc/>
        public void RegisterTypeAsSingleton<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
            => Services.AddSingleton<TInterface, TImplementation>();

        /// <inheritdoc/>
        public void RegisterTypeAsSingleton<TInterface, TImplementation>(string name) where TInterface : class where TImplementation : class, TInterface
        {
            // Each name gets its own keyed singleton plus an unkeyed forwarder to it. An
            // enumerable resolve of TInterface therefore yields every named instance, while a
            // single resolve returns the last one registered.
            Services.AddKeyedSingleton<TInterface, TImplementation>(name);
            Services.AddSingleton(provider => provider.GetRequiredKeyedService<TInterface>(name));
        }

        /// <summary>
        /// Builds a resolver over the registrations, outside a service host.
        /// </summary>
        public IDependencyResolver CreateResolver(IConfiguration configuration)
        {
            // Copying into a fresh collection keeps the configuration out of Services, so
            // CreateResolver can be called again with other settings.
            IServiceCollection services = new ServiceCollection();
            foreach (var service in Services)
            {
                services.Add(service);
            }
            services.AddSingleton(configuration ?? throw new ArgumentNullException(nameof(configuration)));

            // The copied collection goes along so DependencyResolver can look up implementation
            // types.
            return new DependencyResolver(services.BuildServiceProvider(), services);
        }
    }
}
