/*
 * Resolves services from a provider. When constructor values are supplied, it builds the type
 * itself from the registrations it was given, and the other arguments come from the provider.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Braroro.Elvovia.Libs.DependencyInjection
{
    /// <summary>
    /// Resolver over a service provider and the registrations it was built from.
    /// </summary>
    public class DependencyResolver : IDependencyResolver
    {
        private readonly IServiceProvider provider;
        private readonly IServiceCollection services;

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencyResolver"/> class.
        /// </summary>
        public DependencyResolver(IServiceProvider provider, IServiceCollection services)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.services = services ?? throw new ArgumentNullException(nameof(services));
        }

        /// <inheritdoc/>
        public T Resolve<T>(params Tuple<string, object>[] parameters)
        {
            if (parameters.Length == 0)
            {
                return provider.GetRequiredService<T>();
            }

            // Uses the last unkeyed registration of T. Only registrations made by type carry an
            // ImplementationType; factory and instance registrations leave it null.
            var type = services.Last(service => service.ServiceType == typeof(T) && !service.IsKeyedService).ImplementationType;
            // The constructor with the most parameters is chosen.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            // Each parameter takes the value of the tuple whose name matches it exactly, or is
            // resolved from the provider otherwise. For example, a tuple ("endPoint", "a") fills
            // endPoint, and the other parameters are resolved. A null tuple value also falls back
            // to the provider.
            var arguments = constructor.GetParameters()
                .Select(parameter => parameters.FirstOrDefault(p => p.Item1 == parameter.Name)?.Item2 ?? provider.GetRequiredService(parameter.ParameterType))
                .ToArray();

            // The instance is created outside the provider, so the provider neither tracks nor
            // disposes it.
            return (T)constructor.Invoke(arguments);
        }
    }
}
