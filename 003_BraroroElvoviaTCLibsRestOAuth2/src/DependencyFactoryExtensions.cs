/*
 * Registers the OAuth2 services with the dependency factory: IOAuthFactory through the singleton
 * registration, the request factory and IOAuth through plain registration. It returns the factory
 * so calls can be chained.
 */
using Braroro.Elvovia.Libs.DependencyInjection;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2
{
    public static class DependencyFactoryExtensions
    {
        public static IDependencyFactory UseRestOAuth2(this IDependencyFactory dependencyFactory)
        {
            dependencyFactory.RegisterTypeAsSingleton<IOAuthFactory, OAuthFactory>();

            dependencyFactory.RegisterType<Rest.IOAuthRestFactory, Rest.OAuthRestFactory>();
            dependencyFactory.RegisterType<IOAuth, OAuth>();

            return dependencyFactory;
        }
    }
}
