using Microsoft.Extensions.DependencyInjection;

namespace Braroro.Elvovia.Libs.DependencyInjection
{
    /// <summary>
    /// Collects the registrations of a program or library.
    /// </summary>
    public interface IDependencyFactory
    {
        /// <summary>The registrations made so far.</summary>
        IServiceCollection Services { get; }

        /// <summary>Registers a type that is created anew on each resolve.</summary>
        void RegisterType<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;

        /// <summary>Registers a type that is created once.</summary>
        void RegisterTypeAsSingleton<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;

        /// <summary>
        /// Registers a type that is created once under a name; all the named registrations of an
        /// interface are resolved together as an enumerable.
        /// </summary>
        void RegisterTypeAsSingleton<TInterface, TImplementation>(string name) where TInterface : class where TImplementation : class, TInterface;
    }
}
