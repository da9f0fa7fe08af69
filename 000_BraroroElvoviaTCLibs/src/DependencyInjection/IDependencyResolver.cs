using System;

namespace Braroro.Elvovia.Libs.DependencyInjection
{
    /// <summary>
    /// Resolves registered types.
    /// </summary>
    public interface IDependencyResolver
    {
        /// <summary>
        /// Resolves <typeparamref name="T"/>; each tuple gives the value of the constructor
        /// parameter that it names, the others are resolved.
        /// </summary>
        T Resolve<T>(params Tuple<string, object>[] parameters);
    }
}
